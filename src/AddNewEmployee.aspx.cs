/*
 * Backs a page for editing one employee's contracts, competences and operational skills, with the
 * employee chosen by the idEmployee query-string value. Page_Load runs before every click handler
 * on a postback, reloading the employee aggregate and both skill tables and rebinding all three
 * grids, so each handler works on fresh data and on the idEmployee and EmployeeAggregate values
 * that Page_Load set. Contract edits change the in-memory EmployeeAggregate list alongside their
 * DbMethods calls, and BindContracts redraws from that list. Competence and operational-skill
 * edits call DbMethods directly, write localized audit entries through Core.addSystemAudit, then
 * reload their grid from the database. Each click handler catches and logs its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Web.Configuration;

using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.DirectoryServices.AccountManagement;
using time.track.logic.Resources.Localization;
using DevExpress.Web;
using time.track.logic.Dtos;
using TimeTrackLogic.Logic;
using time.track.logic;
using DevExpress.XtraPrinting;

public partial class AddNewEmployee : BasePageExtended
{
    /// <summary>
    /// Loaded again in every Page_Load from idEmployee. Its EmployeeContractList is the only source
    /// the contract grid is bound from, and the contract handlers edit that list in place.
    /// </summary>
    public EmployeeAggregateDto EmployeeAggregate { get; set; }

    /// <summary>
    /// Raw query-string text, not parsed or checked here. It is handed unchanged to every DbMethods
    /// call on the page, so a request without the parameter passes null along.
    /// </summary>
    protected string idEmployee;
    /// <summary>
    /// Competence rows for the employee, refetched by Page_Load and again after each competence
    /// add, update or delete.
    /// </summary>
    protected DataTable dtSkills;
    /// <summary>
    /// Operational-skill rows for the employee, refetched in the same way as dtSkills by Page_Load
    /// and the operational-skill handlers.
    /// </summary>
    protected DataTable dtOperationalRequirements;

    protected void Page_Load(object sender, EventArgs e)
    {
        idEmployee = Request.QueryString["idEmployee"];
        EmployeeAggregate = DbMethods.GetEmployeeAggregate(idEmployee);

        // The three pick lists are filled only on the first request. Postbacks skip this
        // rebinding, so the items and selections the user made are still there when the click
        // handlers read SelectedItem.
        if (!IsPostBack)
        {
            ASPxComboBoxContracts.DataSource = DbMethods.GetContracts();
            ASPxComboBoxContracts.DataBind();
            ASPxComboBoxSkills.DataSource = DbMethods.GetSkills();
            ASPxComboBoxSkills.DataBind();
            ASPxComboBoxOpReq.DataSource = DbMethods.GetOperationalSkills();
            ASPxComboBoxOpReq.DataBind();
        }

        // The grids keep no data between requests, so they are bound on every one.
        BindContracts();
        dtSkills = DbMethods.GetEmployeeSkills(idEmployee);
        ASPxGridViewSkills.DataSource = dtSkills;
        ASPxGridViewSkills.DataBind();
        dtOperationalRequirements = DbMethods.GetEmployeeOperationalSkills(idEmployee);
        ASPxGridViewOpReq.DataSource = dtOperationalRequirements;
        ASPxGridViewOpReq.DataBind();
    }

    /// <summary>
    /// Binds from the in-memory aggregate, not from the database. The contract handlers must
    /// therefore keep EmployeeContractList in step with what they save before calling this.
    /// IdEmployeeContract as key field is what lets those handlers read the selected ids.
    /// </summary>
    protected void BindContracts()
    {
        ASPxGridViewContract.DataSource = EmployeeAggregate.EmployeeContractList;
        ASPxGridViewContract.KeyFieldName = "IdEmployeeContract";
        ASPxGridViewContract.DataBind();
    }

    /// <summary>
    /// Checks run in a fixed order: exactly one selected row, an end date not before the start
    /// date, then a chosen contract. The first check that fails shows its warning and returns
    /// before anything is saved.
    /// </summary>
    protected void ASPxButtonUpdateContract_Click(object sender, EventArgs e)
    {
        try
        {
            List<object> selectedValues = ASPxGridViewContract.GetSelectedFieldValues("IdEmployeeContract");

            if (selectedValues.Count == 0)
            {
                ShowAlertBox(Resx.YouMustChooseLineToEdit, "Warning", String.Empty);
                return;
            }
            else if (selectedValues.Count > 1)
            {
                ShowAlertBox(Resx.YouCanOnlySelectOneRecordToUpdate, "Warning", String.Empty);
                return;
            }

            // Dates are compared with a plain less-than, so an end equal to the start is accepted
            // and only an end one day or more earlier is rejected.
            if (ASPxDateEditDemiDate.Date < ASPxDateEditAdmiDate.Date)
            {
                ShowAlertBox(String.Format(Resx.EndDateCanotBePriorToInicialDate), "Warning", String.Empty);
                return;
            }

            if (ASPxComboBoxContracts.SelectedItem == null)
            {
                ShowAlertBox(String.Format(Resx.YouHaveToChooseAContract), "Warning", String.Empty);
                return;
            }

            // Guid.Parse throws a FormatException on any text that is not a GUID, and the catch
            // below logs it. If no list entry has the selected id, nothing is saved.
            var employeeContract = EmployeeAggregate.EmployeeContractList.FirstOrDefault(x => x.IdEmployeeContract == Guid.Parse(selectedValues[0].ToString()));
            if (employeeContract != null)
            {
                // The combo item's Value holds the contract id as text, and it is parsed into a
                // Guid here.
                employeeContract.IdContract = Guid.Parse(ASPxComboBoxContracts.SelectedItem.Value.ToString());
                // Taking .Date drops any time of day from the start. The end date goes through
                // SharedUtils.GetEndDay instead.
                employeeContract.StartDate = ASPxDateEditAdmiDate.Date.Date;
                employeeContract.EndDate = SharedUtils.GetEndDay(ASPxDateEditDemiDate.Date);
                // DateTime.Now uses the web server's local clock.
                employeeContract.UpdatedAt = DateTime.Now;
                DbMethods.UpdateEmployeeContractDto(employeeContract);
            }

            ShowAlertBox(String.Format(Resx.UpdatedSuccessfullyPersonalized, Resx.Contract), "Success", String.Empty);
            // The contract object was changed in place inside
            // EmployeeAggregate.EmployeeContractList, so rebinding from that list shows the new
            // values without reading the database again.
            BindContracts();
        }
        catch (Exception ex)
        {
            // Only the log records the failure; the page shows the user no alert.
            time.track.utils.Shared.Log.Error("", ex);
        }
    }

    /// <summary>
    /// Deletes every selected row, whether one or many. Only an empty selection is rejected.
    /// </summary>
    protected void ASPxButtonDeleteContract_Click(object sender, System.EventArgs e)
    {
        try
        {
            List<object> selectedValues = ASPxGridViewContract.GetSelectedFieldValues("IdEmployeeContract");

            if (selectedValues.Count == 0)
            {
                ShowAlertBox(Resx.YouHaveToChooseALineToDelete, "Warning", String.Empty);
                return;
            }

            foreach (var selected in selectedValues)
            {
                var idToDelete = Guid.Parse(selected.ToString());
                var employeeContract = EmployeeAggregate.EmployeeContractList.FirstOrDefault(x => x.IdEmployeeContract == idToDelete);
                if (employeeContract != null)
                {
                    // Deletes only ids that are also in the loaded aggregate. Each one is then
                    // removed from the list so that BindContracts stops showing it.
                    DbMethods.DeleteEmployeeContractDto(idToDelete);
                    EmployeeAggregate.EmployeeContractList.Remove(employeeContract);
                }
            }
            ShowAlertBox(String.Format(Resx.DeletedSuccessfullyPersonalized, Resx.Contract), "Success", String.Empty);
            BindContracts();
        }
        catch (Exception ex)
        {
            time.track.utils.Shared.Log.Error("Error delete contract! ", ex);
        }
    }

    /// <summary>
    /// Only the competence combo is required. The expiry date is passed on as read from
    /// ASPxDateEditExpDate2.Date, with no check here.
    /// </summary>
    protected void ASPxButtonNewSkills_Click(object sender, EventArgs e)
    {
        try
        {
            if (ASPxComboBoxSkills.SelectedItem == null)
            {
                ShowAlertBox(String.Format(Resx.RequiredFields + ": " + Resx.Competence), "Warning", String.Empty);
                return;
            }

            DbMethods.addEmployeeSkill(idEmployee, ASPxComboBoxSkills.SelectedItem.Value.ToString(), ASPxDateEditExpDate2.Date);

            ShowAlertBox(String.Format(Resx.AddedSuccessfulyPersonalized, Resx.Competencies), "Success", String.Empty);

            // The username fills the template's {0}; the skill name and date are appended after
            // String.Format, so a brace in them is kept as text.
            string fieldPT = String.Format(Shared.Rm_GetString("EmployeeNewSkills", "PT"), EmployeeDetails.User.Username) + " " + ASPxComboBoxSkills.SelectedItem.Text + " ; " + ASPxDateEditExpDate2.Text;
            string fieldEN = String.Format(Shared.Rm_GetString("EmployeeNewSkills", "EN"), EmployeeDetails.User.Username) + " " + ASPxComboBoxSkills.SelectedItem.Text + " ; " + ASPxDateEditExpDate2.Text;
            string fieldFR = String.Format(Shared.Rm_GetString("EmployeeNewSkills", "FR"), EmployeeDetails.User.Username) + " " + ASPxComboBoxSkills.SelectedItem.Text + " ; " + ASPxDateEditExpDate2.Text;
            string fieldES = String.Format(Shared.Rm_GetString("EmployeeNewSkills", "ES"), EmployeeDetails.User.Username) + " " + ASPxComboBoxSkills.SelectedItem.Text + " ; " + ASPxDateEditExpDate2.Text;

            // The audit call receives a fixed identifier string, the four language texts, the id
            // from EmployeeDetails.User and the label "Portal".
            Core.addSystemAudit("4a6e396f-1d89-4f5d-b315-097aa408b855",
                fieldPT, fieldEN, fieldFR, fieldES,
                EmployeeDetails.User.IdUsers.ToString(), "Portal");

            // The grid is reloaded from the database so the new row shows up. Setting KeyFieldName
            // lets the update and delete handlers read idEmployeeSkill from the selection.
            dtSkills = DbMethods.GetEmployeeSkills(idEmployee);
            ASPxGridViewSkills.DataSource = dtSkills;
            ASPxGridViewSkills.KeyFieldName = "idEmployeeSkill";
            ASPxGridViewSkills.DataBind();
        }
        catch (Exception ex)
        {
            time.track.utils.Shared.Log.Error("Error add skills! ", ex);
        }
    }

    /// <summary>
    /// Updates one competence row, then audits only the fields whose shown text differs from the
    /// grid row the user selected.
    /// </summary>
    protected void ASPxButtonUpdateSkills_Click(object sender, System.EventArgs e)
    {
        try
        {
            // These three lists are read from the same selection, so they line up row for row.
            // Once the count check below confirms a single row, index 0 of each list refers to
            // that one row.
            List<object> skillSelectedValues = ASPxGridViewSkills.GetSelectedFieldValues("name");
            List<object> dateSelected = ASPxGridViewSkills.GetSelectedFieldValues("dateEnd");

            List<object> selectedValues = ASPxGridViewSkills.GetSelectedFieldValues("idEmployeeSkill");

            if (selectedValues.Count == 0)
            {
                ShowAlertBox(Resx.YouMustChooseLineToEdit, "Warning", String.Empty);
                return;
            }
            else if (selectedValues.Count > 1)
            {
                ShowAlertBox(Resx.YouCanOnlySelectOneRecordToUpdate, "Warning", String.Empty);
                return;
            }

            if (ASPxComboBoxSkills.SelectedItem == null)
            {
                ShowAlertBox(String.Format(Resx.RequiredFields + ": " + Resx.Competence), "Warning", String.Empty);
                return;
            }
            var id = selectedValues[0].ToString();
            // The row is saved here, before any change text is built. The before values used for
            // the audit come from the grid lists read at the start, so the save does not affect
            // them.
            DbMethods.updateEmployeeSkills(id, idEmployee, ASPxComboBoxSkills.SelectedItem.Value.ToString(), ASPxDateEditExpDate2.Date);

            ShowAlertBox(String.Format(Resx.UpdatedSuccessfullyPersonalized, Resx.Competencies), "Success", String.Empty);


            string changePT = "";
            string changeEN = "";
            string changeFR = "";
            string changeES = "";

            // Compares display text: the grid's name column against the combo's visible Text, not
            // against its Value.
            if (skillSelectedValues[0].ToString() != ASPxComboBoxSkills.SelectedItem.Text)
            {
                changePT += String.Format(Shared.Rm_GetString("ChangedField", "PT"), Shared.Rm_GetString("Competence", "PT"), skillSelectedValues[0].ToString(), ASPxComboBoxSkills.SelectedItem.Text);
                changeEN += String.Format(Shared.Rm_GetString("ChangedField", "EN"), Shared.Rm_GetString("Competence", "EN"), skillSelectedValues[0].ToString(), ASPxComboBoxSkills.SelectedItem.Text);
                changeFR += String.Format(Shared.Rm_GetString("ChangedField", "FR"), Shared.Rm_GetString("Competence", "FR"), skillSelectedValues[0].ToString(), ASPxComboBoxSkills.SelectedItem.Text);
                changeES += String.Format(Shared.Rm_GetString("ChangedField", "ES"), Shared.Rm_GetString("Competence", "ES"), skillSelectedValues[0].ToString(), ASPxComboBoxSkills.SelectedItem.Text);
            }
            // Keeps the text before the first space. A dateEnd value whose text is a day followed
            // by a space and a time reduces to just the day, and that is compared as a string with
            // the date edit's Text.
            var splitDate = dateSelected[0].ToString().Split(new char[] { ' ' });
            if (splitDate[0] != ASPxDateEditExpDate2.Text)
            {
                changePT += String.Format(Shared.Rm_GetString("ChangedField", "PT"), Shared.Rm_GetString("ExpirationDate", "PT"), splitDate[0], ASPxDateEditExpDate2.Text);
                changeEN += String.Format(Shared.Rm_GetString("ChangedField", "EN"), Shared.Rm_GetString("ExpirationDate", "EN"), splitDate[0], ASPxDateEditExpDate2.Text);
                changeFR += String.Format(Shared.Rm_GetString("ChangedField", "FR"), Shared.Rm_GetString("ExpirationDate", "FR"), splitDate[0], ASPxDateEditExpDate2.Text);
                changeES += String.Format(Shared.Rm_GetString("ChangedField", "ES"), Shared.Rm_GetString("ExpirationDate", "ES"), splitDate[0], ASPxDateEditExpDate2.Text);
            }

            // If neither the name nor the date differs, both change strings stay empty and the
            // entry holds only the template text and a trailing space. If both differ, the name
            // change comes first and the date change is appended directly after it.
            string fieldPT = String.Format(Shared.Rm_GetString("EmployeeUpdateSkills", "PT"), EmployeeDetails.User.Username) + " " + changePT;
            string fieldEN = String.Format(Shared.Rm_GetString("EmployeeUpdateSkills", "EN"), EmployeeDetails.User.Username) + " " + changeEN;
            string fieldFR = String.Format(Shared.Rm_GetString("EmployeeUpdateSkills", "FR"), EmployeeDetails.User.Username) + " " + changeFR;
            string fieldES = String.Format(Shared.Rm_GetString("EmployeeUpdateSkills", "ES"), EmployeeDetails.User.Username) + " " + changeES;

            Core.addSystemAudit("4a6e396f-1d89-4f5d-b315-097aa408b857",
                fieldPT, fieldEN, fieldFR, fieldES,
                EmployeeDetails.User.IdUsers.ToString(), "Portal");

            dtSkills = DbMethods.GetEmployeeSkills(idEmployee);
            ASPxGridViewSkills.DataSource = dtSkills;
            ASPxGridViewSkills.KeyFieldName = "idEmployeeSkill";
            ASPxGridViewSkills.DataBind();
        }
        catch (Exception ex)
        {
            time.track.utils.Shared.Log.Error("Error refresh skills! ", ex);
        }
    }

    /// <summary>
    /// Deletes every selected competence and writes one audit entry for each selected name.
    /// </summary>
    protected void ASPxButtonDeleteSkills_Click(object sender, System.EventArgs e)
    {
        try
        {
            List<object> skillSelectedValues = ASPxGridViewSkills.GetSelectedFieldValues("name");
            List<object> selectedValues = ASPxGridViewSkills.GetSelectedFieldValues("idEmployeeSkill");

            if (selectedValues.Count == 0)
            {
                ShowAlertBox(Resx.YouHaveToChooseALineToDelete, "Warning", String.Empty);
                return;
            }

            // Each row is deleted with its own call. An exception partway through leaves the
            // earlier rows deleted, and because the catch is then reached, no success alert or
            // audit entry is produced.
            foreach (var selected in selectedValues)
            {
                DbMethods.DelEmployeeSkill(selected.ToString());
            }
            ShowAlertBox(String.Format(Resx.DeletedSuccessfullyPersonalized, Resx.Competencies), "Success", String.Empty);


            // The names come from the same selection as the ids, so there is one audit entry for
            // each row passed to DelEmployeeSkill above.
            foreach (var skillName in skillSelectedValues)
            {
                string fieldPT = String.Format(Shared.Rm_GetString("EmployeeDeleteSkills", "PT"), EmployeeDetails.User.Username) + " " + skillName.ToString();
                string fieldEN = String.Format(Shared.Rm_GetString("EmployeeDeleteSkills", "EN"), EmployeeDetails.User.Username) + " " + skillName.ToString();
                string fieldFR = String.Format(Shared.Rm_GetString("EmployeeDeleteSkills", "FR"), EmployeeDetails.User.Username) + " " + skillName.ToString();
                string fieldES = String.Format(Shared.Rm_GetString("EmployeeDeleteSkills", "ES"), EmployeeDetails.User.Username) + " " + skillName.ToString();

                Core.addSystemAudit("4a6e396f-1d89-4f5d-b315-097aa408b858",
                    fieldPT, fieldEN, fieldFR, fieldES,
                    EmployeeDetails.User.IdUsers.ToString(), "Portal");
            }

            // The grid is reloaded from the database so the deleted rows disappear, and the key
            // field is set again for the next selection.
            dtSkills = DbMethods.GetEmployeeSkills(idEmployee);
            ASPxGridViewSkills.DataSource = dtSkills;
            ASPxGridViewSkills.KeyFieldName = "idEmployeeSkill";
            ASPxGridViewSkills.DataBind();
        }
        catch (Exception ex)
        {
            time.track.utils.Shared.Log.Error("Error delete skills! ", ex);
        }
    }

    /// <summary>
    /// Follows the competence add step for step, but uses the operational-skill combo,
    /// ASPxDateEditExpDateOp and the EmployeeNewOpSkills template.
    /// </summary>
    protected void ASPxButtonNewOpReq_Click(object sender, EventArgs e)
    {
        try
        {
            if (ASPxComboBoxOpReq.SelectedItem == null)
            {
                ShowAlertBox(String.Format(Resx.RequiredFields + ": " + Resx.OperationalSkill), "Warning", String.Empty);
                return;
            }

            DbMethods.addEmployeeOperationalSkill(idEmployee, ASPxComboBoxOpReq.SelectedItem.Value.ToString(), ASPxDateEditExpDateOp.Date);

            ShowAlertBox(String.Format(Resx.AddedSuccessfulyPersonalized, Resx.OperationalSkills), "Success", String.Empty);

            string fieldPT = String.Format(Shared.Rm_GetString("EmployeeNewOpSkills", "PT"), EmployeeDetails.User.Username) + " " + ASPxComboBoxOpReq.SelectedItem.Text + " ; " + ASPxDateEditExpDateOp.Text;
            string fieldEN = String.Format(Shared.Rm_GetString("EmployeeNewOpSkills", "EN"), EmployeeDetails.User.Username) + " " + ASPxComboBoxOpReq.SelectedItem.Text + " ; " + ASPxDateEditExpDateOp.Text;
            string fieldFR = String.Format(Shared.Rm_GetString("EmployeeNewOpSkills", "FR"), EmployeeDetails.User.Username) + " " + ASPxComboBoxOpReq.SelectedItem.Text + " ; " + ASPxDateEditExpDateOp.Text;
            string fieldES = String.Format(Shared.Rm_GetString("EmployeeNewOpSkills", "ES"), EmployeeDetails.User.Username) + " " + ASPxComboBoxOpReq.SelectedItem.Text + " ; " + ASPxDateEditExpDateOp.Text;

            Core.addSystemAudit("4a6e396f-1d89-4f5d-b315-097aa408b855",
                fieldPT, fieldEN, fieldFR, fieldES,
                EmployeeDetails.User.IdUsers.ToString(), "Portal");

            // The operational-skill grid is reloaded from the database, with
            // idEmployeeOperationalSkill as key for the update and delete handlers.
            dtOperationalRequirements = DbMethods.GetEmployeeOperationalSkills(idEmployee);
            ASPxGridViewOpReq.DataSource = dtOperationalRequirements;
            ASPxGridViewOpReq.KeyFieldName = "idEmployeeOperationalSkill";
            ASPxGridViewOpReq.DataBind();
        }
        catch (Exception ex)
        {
            time.track.utils.Shared.Log.Error("Error add op req! ", ex);
        }
    }
     
    /// <summary>
    /// Does the same checks and diffing as the competence update. Here, though, both change strings
    /// are built from the grid values captured at the start, and that happens before the save
    /// below.
    /// </summary>
    protected void ASPxButtonUpdateOpReq_Click(object sender, System.EventArgs e)
    {
        try
        {
            // As in the competence update, these lists come from one selection and index 0 is read
            // only after exactly one row is confirmed.
            List<object> opRSelectedValues = ASPxGridViewOpReq.GetSelectedFieldValues("name");
            List<object> dateSelected =  ASPxGridViewOpReq.GetSelectedFieldValues("dateEnd");

            List<object> selectedValues = ASPxGridViewOpReq.GetSelectedFieldValues("idEmployeeOperationalSkill");

            if (selectedValues.Count == 0)
            {
                ShowAlertBox(Resx.YouMustChooseLineToEdit, "Warning", String.Empty);
                return;
            }
            else if (selectedValues.Count > 1)
            {
                ShowAlertBox(Resx.YouCanOnlySelectOneRecordToUpdate, "Warning", String.Empty);
                return;
            }

            if (ASPxComboBoxOpReq.SelectedItem == null)
            {
                ShowAlertBox(String.Format(Resx.RequiredFields + ": " + Resx.OperationalSkill), "Warning", String.Empty);
                return;
            }
            var id = selectedValues[0].ToString();

            string changePT = "";
            string changeEN = "";
            string changeFR = "";
            string changeES = "";

            // The old grid name is compared with the combo's visible Text, and a ChangedField
            // entry is added only when they differ.
            if (opRSelectedValues[0].ToString() != ASPxComboBoxOpReq.SelectedItem.Text)
            {
                changePT += String.Format(Shared.Rm_GetString("ChangedField", "PT"), Shared.Rm_GetString("OperationalSkill", "PT"), opRSelectedValues[0].ToString(), ASPxComboBoxOpReq.SelectedItem.Text);
                changeEN += String.Format(Shared.Rm_GetString("ChangedField", "EN"), Shared.Rm_GetString("OperationalSkill", "EN"), opRSelectedValues[0].ToString(), ASPxComboBoxOpReq.SelectedItem.Text);
                changeFR += String.Format(Shared.Rm_GetString("ChangedField", "FR"), Shared.Rm_GetString("OperationalSkill", "FR"), opRSelectedValues[0].ToString(), ASPxComboBoxOpReq.SelectedItem.Text);
                changeES += String.Format(Shared.Rm_GetString("ChangedField", "ES"), Shared.Rm_GetString("OperationalSkill", "ES"), opRSelectedValues[0].ToString(), ASPxComboBoxOpReq.SelectedItem.Text);
            }

            // Keeps the text before the first space of dateEnd, as in the competence update, and
            // compares it as a string with ASPxDateEditExpDateOp.Text.
            var splitDate = dateSelected[0].ToString().Split(new char[] { ' '});
            if (splitDate[0] != ASPxDateEditExpDateOp.Text)
            {
                changePT += String.Format(Shared.Rm_GetString("ChangedField", "PT"), Shared.Rm_GetString("ExpirationDate", "PT"), splitDate[0], ASPxDateEditExpDateOp.Text);
                changeEN += String.Format(Shared.Rm_GetString("ChangedField", "EN"), Shared.Rm_GetString("ExpirationDate", "EN"), splitDate[0], ASPxDateEditExpDateOp.Text);
                changeFR += String.Format(Shared.Rm_GetString("ChangedField", "FR"), Shared.Rm_GetString("ExpirationDate", "FR"), splitDate[0], ASPxDateEditExpDateOp.Text);
                changeES += String.Format(Shared.Rm_GetString("ChangedField", "ES"), Shared.Rm_GetString("ExpirationDate", "ES"), splitDate[0], ASPxDateEditExpDateOp.Text);
            }

            // When nothing differs, the entry holds only the EmployeeUpdateOpSkills template text
            // and a trailing space.
            string fieldPT = String.Format(Shared.Rm_GetString("EmployeeUpdateOpSkills", "PT"), EmployeeDetails.User.Username) + " " + changePT;
            string fieldEN = String.Format(Shared.Rm_GetString("EmployeeUpdateOpSkills", "EN"), EmployeeDetails.User.Username) + " " + changeEN;
            string fieldFR = String.Format(Shared.Rm_GetString("EmployeeUpdateOpSkills", "FR"), EmployeeDetails.User.Username) + " " + changeFR;
            string fieldES = String.Format(Shared.Rm_GetString("EmployeeUpdateOpSkills", "ES"), EmployeeDetails.User.Username) + " " + changeES;

            // The id comes from the single selected row. The earlier checks guarantee exactly one.
            // The row is saved before the audit entry is written, as in the competence update, so
            // a failed save leaves no audit entry behind.
            DbMethods.updateEmployeeOperationalSkills(id, idEmployee, ASPxComboBoxOpReq.SelectedItem.Value.ToString(), ASPxDateEditExpDateOp.Date);
            Core.addSystemAudit("4a6e396f-1d89-4f5d-b315-097aa408b857",
                fieldPT, fieldEN, fieldFR, fieldES,
                EmployeeDetails.User.IdUsers.ToString(), "Portal");

            // The success alert appears only after both the save and the audit have returned
            // without an exception.
            ShowAlertBox(String.Format(Resx.UpdatedSuccessfullyPersonalized, Resx.OperationalSkills), "Success", String.Empty);

            dtOperationalRequirements = DbMethods.GetEmployeeOperationalSkills(idEmployee);
            ASPxGridViewOpReq.DataSource = dtOperationalRequirements;
            ASPxGridViewOpReq.KeyFieldName = "idEmployeeOperationalSkill";
            ASPxGridViewOpReq.DataBind();
        }
        catch (Exception ex)
        {
            time.track.utils.Shared.Log.Error("Error refresh op req! ", ex);
        }
    }

    /// <summary>
    /// Deletes every selected operational-skill row, then writes one audit entry for each selected
    /// name.
    /// </summary>
    protected void ASPxButtonDeleteOpReq_Click(object sender, System.EventArgs e)
    {
        try
        {
            List<object> opRSelectedValues = ASPxGridViewOpReq.GetSelectedFieldValues("name");
            List<object> selectedValues = ASPxGridViewOpReq.GetSelectedFieldValues("idEmployeeOperationalSkill");

            if (selectedValues.Count == 0)
            {
                ShowAlertBox(Resx.YouHaveToChooseALineToDelete, "Warning", String.Empty);
                return;
            }

            foreach (var selected in selectedValues)
            {
                // Each id is deleted with a separate call. A failure stops the loop, leaves
                // earlier rows deleted and skips the audit entries and the alert.
                DbMethods.DelEmployeeOperationalSkill(selected.ToString());
            }

            // One audit entry is written per selected name, each with the EmployeeDeleteOpSkills
            // template and the same identifier string.
            foreach (var opName in opRSelectedValues)
            {
                string fieldPT = String.Format(Shared.Rm_GetString("EmployeeDeleteOpSkills", "PT"), EmployeeDetails.User.Username) + " " + opName.ToString();
                string fieldEN = String.Format(Shared.Rm_GetString("EmployeeDeleteOpSkills", "EN"), EmployeeDetails.User.Username) + " " + opName.ToString();
                string fieldFR = String.Format(Shared.Rm_GetString("EmployeeDeleteOpSkills", "FR"), EmployeeDetails.User.Username) + " " + opName.ToString();
                string fieldES = String.Format(Shared.Rm_GetString("EmployeeDeleteOpSkills", "ES"), EmployeeDetails.User.Username) + " " + opName.ToString();

                Core.addSystemAudit("4a6e396f-1d89-4f5d-b315-097aa408b858",
                    fieldPT, fieldEN, fieldFR, fieldES,
                    EmployeeDetails.User.IdUsers.ToString(), "Portal");
            }
            // Unlike the competence delete, the success alert here is shown after the audit
            // entries have been written.
            ShowAlertBox(String.Format(Resx.DeletedSuccessfullyPersonalized, Resx.OperationalSkills), "Success", String.Empty);

            dtOperationalRequirements = DbMethods.GetEmployeeOperationalSkills(idEmployee);
            ASPxGridViewOpReq.DataSource = dtOperationalRequirements;
            ASPxGridViewOpReq.KeyFieldName = "idEmployeeOperationalSkill";
            ASPxGridViewOpReq.DataBind();
        }
        catch (Exception ex)
        {
            // Only the log records the failure; the user sees no alert, and the grid keeps the
            // binding Page_Load gave it.
            time.track.utils.Shared.Log.Error("Error delete op req! ", ex);
        }
    }
}
