/*
 * Writes the form tag's attributes without calling the base renderer: method, then the remaining
 * attributes, then action, name and id from the current request.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Syderel.D
{
    public class CoolForm : HtmlForm
    {
        protected override void RenderAttributes(HtmlTextWriter writer)
        {
            writer.WriteAttribute("method", this.Method);
            this.Attributes.Remove("method");
            this.Attributes.Render(writer);
            string rawUrl = this.Context.Request.RawUrl;
                  
            // Every ".aspx" in the full request URL is removed, so a URL ending in list.aspx?id=3
            // gives a name ending in list?id=3.
            string formName = this.Context.Request.Url.ToString();
            formName = formName.Replace(".aspx", "");
           
            if (rawUrl != null)
                writer.WriteAttribute("action", rawUrl, true);
            this.Attributes.Remove("action");
            writer.WriteAttribute("name", formName, true);
            this.Attributes.Remove("name");
            if (this.ID != null)
                writer.WriteAttribute("id", this.ClientID);
        
        }
    }
}
