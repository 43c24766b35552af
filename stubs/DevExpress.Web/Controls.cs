// Stand-in for the DevExpress ASP.NET controls that the page uses (ASPxGridView, ASPxComboBox,
// ASPxDateEdit, ASPxButton), with only the members that it calls, built on the Web Forms controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    // Renders its rows as a table with a checkbox per row whose value is the row's key; the
    // selection is the checkboxes that the browser posts back.
    public class ASPxGridView : WebControl
    {
        private List<object> rows = new List<object>();

        public object DataSource { get; set; }

        public string KeyFieldName { get; set; }

        public override void DataBind()
        {
            base.DataBind();
            var data = DataSource is DataTable ? ((DataTable)DataSource).DefaultView : (IEnumerable)DataSource;
            rows = data == null ? new List<object>() : data.Cast<object>().ToList();
        }

        // A field is found by its exact name; a name that no field has gives null.
        private static object FieldValue(object row, string fieldName)
        {
            return TypeDescriptor.GetProperties(row).Find(fieldName, false)?.GetValue(row);
        }

        public List<object> GetSelectedFieldValues(string fieldName)
        {
            var selected = Page.Request.Form.GetValues(UniqueID) ?? new string[0];
            return rows.Where(row => selected.Contains(Convert.ToString(FieldValue(row, KeyFieldName))))
                .Select(row => FieldValue(row, fieldName)).ToList();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<table id=\"{0}\" border=\"1\">", ClientID);
            foreach (var row in rows)
            {
                var fields = TypeDescriptor.GetProperties(row).Cast<PropertyDescriptor>().ToList();
                if (row == rows[0])
                {
                    writer.Write("<tr><th></th><th>{0}</th></tr>", String.Join("</th><th>", fields.Select(field => HttpUtility.HtmlEncode(field.Name))));
                }
                writer.Write("<tr><td><input type=\"checkbox\" name=\"{0}\" value=\"{1}\" /></td><td>{2}</td></tr>", UniqueID,
                    HttpUtility.HtmlAttributeEncode(Convert.ToString(FieldValue(row, KeyFieldName))),
                    String.Join("</td><td>", fields.Select(field => HttpUtility.HtmlEncode(Convert.ToString(field.GetValue(row))))));
            }
            writer.Write("</table>");
        }
    }

    // A select whose items are bound from DataSource and kept in view state, with an empty first
    // choice that leaves SelectedItem null.
    public class ASPxComboBox : DropDownList
    {
        public string TextField
        {
            get { return DataTextField; }
            set { DataTextField = value; }
        }

        public string ValueField
        {
            get { return DataValueField; }
            set { DataValueField = value; }
        }

        public new ListItem SelectedItem
        {
            get { return SelectedIndex > 0 ? base.SelectedItem : null; }
        }

        protected override void PerformDataBinding(IEnumerable dataSource)
        {
            base.PerformDataBinding(dataSource);
            Items.Insert(0, new ListItem(String.Empty, String.Empty));
        }
    }

    // A text box for a date in the current culture's short date; empty text is DateTime.MinValue.
    public class ASPxDateEdit : TextBox
    {
        public DateTime Date
        {
            get
            {
                DateTime date;
                DateTime.TryParse(base.Text, out date);
                return date;
            }
        }

        public override string Text
        {
            get { return Date == DateTime.MinValue ? base.Text : Date.ToShortDateString(); }
            set { base.Text = value; }
        }
    }

    public class ASPxButton : Button
    {
    }
}

namespace DevExpress.XtraPrinting
{
    // Placeholder so that the page's using directive compiles; the page uses nothing from it.
    internal class PrintingPlaceholder
    {
    }
}
