<%@ Page Language="C#" AutoEventWireup="true" Inherits="AddNewEmployee" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web" TagPrefix="dx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Colaborador</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Contratos</h2>
        <dx:ASPxGridView ID="ASPxGridViewContract" runat="server" />
        <p>
            Contrato <dx:ASPxComboBox ID="ASPxComboBoxContracts" runat="server" TextField="name" ValueField="idContract" />
            Início <dx:ASPxDateEdit ID="ASPxDateEditAdmiDate" runat="server" />
            Fim <dx:ASPxDateEdit ID="ASPxDateEditDemiDate" runat="server" />
            <dx:ASPxButton ID="ASPxButtonUpdateContract" runat="server" Text="Atualizar" OnClick="ASPxButtonUpdateContract_Click" />
            <dx:ASPxButton ID="ASPxButtonDeleteContract" runat="server" Text="Apagar" OnClick="ASPxButtonDeleteContract_Click" />
        </p>
        <h2>Competências</h2>
        <dx:ASPxGridView ID="ASPxGridViewSkills" runat="server" KeyFieldName="idEmployeeSkill" />
        <p>
            Competência <dx:ASPxComboBox ID="ASPxComboBoxSkills" runat="server" TextField="name" ValueField="idSkill" />
            Validade <dx:ASPxDateEdit ID="ASPxDateEditExpDate2" runat="server" />
            <dx:ASPxButton ID="ASPxButtonNewSkills" runat="server" Text="Adicionar" OnClick="ASPxButtonNewSkills_Click" />
            <dx:ASPxButton ID="ASPxButtonUpdateSkills" runat="server" Text="Atualizar" OnClick="ASPxButtonUpdateSkills_Click" />
            <dx:ASPxButton ID="ASPxButtonDeleteSkills" runat="server" Text="Apagar" OnClick="ASPxButtonDeleteSkills_Click" />
        </p>
        <h2>Competências operacionais</h2>
        <dx:ASPxGridView ID="ASPxGridViewOpReq" runat="server" KeyFieldName="idEmployeeOperationalSkill" />
        <p>
            Competência operacional <dx:ASPxComboBox ID="ASPxComboBoxOpReq" runat="server" TextField="name" ValueField="idOperationalSkill" />
            Validade <dx:ASPxDateEdit ID="ASPxDateEditExpDateOp" runat="server" />
            <dx:ASPxButton ID="ASPxButtonNewOpReq" runat="server" Text="Adicionar" OnClick="ASPxButtonNewOpReq_Click" />
            <dx:ASPxButton ID="ASPxButtonUpdateOpReq" runat="server" Text="Atualizar" OnClick="ASPxButtonUpdateOpReq_Click" />
            <dx:ASPxButton ID="ASPxButtonDeleteOpReq" runat="server" Text="Apagar" OnClick="ASPxButtonDeleteOpReq_Click" />
        </p>
    </form>
</body>
</html>
