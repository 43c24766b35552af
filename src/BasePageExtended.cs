using System;
using System.Configuration;
using System.Web;
using time.track.logic.Dtos;

public class BasePageExtended : System.Web.UI.Page
{
    // Sign-in stand-in: the portal's sign-in is not part of this page, so the signed-in user is
    // the one named in Web.config's appSettings.
    public EmployeeDetailsDto EmployeeDetails
    {
        get
        {
            return new EmployeeDetailsDto
            {
                User = new UserDto
                {
                    Username = ConfigurationManager.AppSettings["SignedInUsername"],
                    IdUsers = Guid.Parse(ConfigurationManager.AppSettings["SignedInIdUsers"])
                }
            };
        }
    }

    // Shows "title: message" in a browser alert once the answer to the postback has loaded. Every
    // caller passes String.Empty as the third argument, which is not shown.
    public void ShowAlertBox(string message, string title, string detail)
    {
        ClientScript.RegisterStartupScript(GetType(), "alert", "alert(" + HttpUtility.JavaScriptStringEncode(title + ": " + message, true) + ");", true);
    }
}
