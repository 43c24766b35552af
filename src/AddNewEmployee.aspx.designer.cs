public partial class AddNewEmployee
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridViewContract;
    protected global::DevExpress.Web.ASPxComboBox ASPxComboBoxContracts;
    protected global::DevExpress.Web.ASPxDateEdit ASPxDateEditAdmiDate;
    protected global::DevExpress.Web.ASPxDateEdit ASPxDateEditDemiDate;
    protected global::DevExpress.Web.ASPxGridView ASPxGridViewSkills;
    protected global::DevExpress.Web.ASPxComboBox ASPxComboBoxSkills;
    protected global::DevExpress.Web.ASPxDateEdit ASPxDateEditExpDate2;
    protected global::DevExpress.Web.ASPxGridView ASPxGridViewOpReq;
    protected global::DevExpress.Web.ASPxComboBox ASPxComboBoxOpReq;
    protected global::DevExpress.Web.ASPxDateEdit ASPxDateEditExpDateOp;
}
