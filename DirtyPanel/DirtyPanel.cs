/*
 * Renders a panel that writes two script blocks ahead of its own contents: one hooks
 * window.onbeforeunload and defines IsDirty, the other records the values that its text boxes,
 * drop-down lists, check boxes and radio buttons held when rendered. In the browser, IsDirty
 * compares each recorded element with its stored value, and any difference makes the browser show
 * the leave message. The message survives postbacks through control state. Reset makes the panel
 * render again so the stored values are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace DirtyPanel
{
    public class DirtyPanel : Anthem.Panel
    {
        private string _onLeaveMessage = "";

        public string OnLeaveMessage
        {
            get { return _onLeaveMessage; }
            set { _onLeaveMessage = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Without this registration, ASP.NET would not call SaveControlState and
            // LoadControlState, and the leave message would be lost on postback.
            Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState()
        {
            // Slot 0 holds the base state and slot 1 holds the message, and LoadControlState reads
            // the same layout.
            object[] obj = new object[2];
            obj[0] = base.SaveControlState();
            obj[1] = _onLeaveMessage;
            return obj;
        }
        protected override void LoadControlState(object savedState)
        {
            object[] obj = (object[])savedState;
            base.LoadControlState(obj[0]);
            _onLeaveMessage = obj[1].ToString();
        }

        private static string EscapeJavaScript(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";

            // Backslashes are doubled first, so the backslashes added by later replacements are
            // not doubled again. For example, It's becomes It\'s, and a "</" becomes "<\/" so text
            // cannot close the surrounding script tag.
            return value.Replace("\\", "\\\\")
                .Replace("'", "\\'")
                .Replace("\"", "\\\"")
                .Replace("\r", "\\r")
                .Replace("\n", "\\n")
                .Replace("</", "<\\/");
        }

        private string GetCurrentValuesScript()
        {
            Dictionary<string, string> controls = new Dictionary<string, string>();
            RegisterControl(this, controls);

            StringBuilder builder = new StringBuilder();
            builder.Append("var controls = new Array();");
            builder.Append("var values = new Array();");
            int i = 0;

            // The shared index i pairs controls[i] with values[i], and IsDirty relies on that
            // pairing. A box holding a and a checked box give controls[0]='box1'; values[0]='a';
            // controls[1]='box2'; values[1]=true;.
            foreach (KeyValuePair<string, string> kvp in controls)
            {
                builder.Append(string.Format("controls[{0}] = '{1}';", i, kvp.Key));
                builder.Append(string.Format("values[{0}] = {1};", i, kvp.Value));
                i++;
            }

            return string.Format(@"<script language=""javascript"">{0}</script>", builder.ToString());
        }

        private void RegisterControl(Control control, Dictionary<string, string> controls)
        {            
            //A control that is not visible is not rendered, so the script would find no element for it
            if (!control.Visible)
                return;

            //Check if container control and recurse through all the children
            if (control.HasControls())
            {
                foreach (Control child in control.Controls)
                {
                    RegisterControl(child, controls);
                }
            }

            // Each value is stored as a JavaScript literal: text is quoted and escaped, a
            // selection is its numeric index, and a checked state is lowercased because .NET
            // writes True or False.
            if (control is TextBox)
                controls.Add(control.ClientID, string.Format("'{0}'", EscapeJavaScript(((TextBox)control).Text)));
            else if (control is DropDownList)
                controls.Add(control.ClientID, ((DropDownList)control).SelectedIndex.ToString());
            else if (control is CheckBox)
                controls.Add(control.ClientID, ((CheckBox)control).Checked.ToString().ToLower());
            else if (control is RadioButton)
                controls.Add(control.ClientID, ((RadioButton)control).Checked.ToString().ToLower());
        }

        private string GetDefaultScript()
        {
            // IsDirty reads the global controls and values arrays written by the second script
            // block. Setting returnValue is what makes the browser ask before leaving.
            string script = @"<script language='javascript'>
           window.onbeforeunload = function (oEvent) 
           {
                if(IsDirty() == true)
                {
                    if(!oEvent) oEvent = window.event;
                    oEvent.returnValue = '" + EscapeJavaScript(_onLeaveMessage) + @"';
                }    
           }
           
           function IsDirty()
           {
                var i=0;
                for (i=0; i< controls.length; i++)
                {                    
                    var control = document.getElementById(controls[i]);
                    if(control.type == 'text' || control.type == 'textarea')
                    {
                        if(control.value != values[i])
                            return true;
                    }
                    else if(control.type == 'select-one')
                    {
                        if(control.selectedIndex != values[i])
                            return true;
                    }
                    else if(control.type == 'checkbox' || control.type == 'radio')
                    {
                        if(control.checked != values[i])
                            return true;
                    }
                }           
                return false;
           }
            </script>";
            return script;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Both scripts carry the server values at render time, so that render is the baseline
            // for dirtiness.
            writer.Write(GetDefaultScript());
            writer.Write(GetCurrentValuesScript());
            base.Render(writer);
        }

        public void Reset()
        {
            // Asks Anthem to re-render this panel after the callback and to include page scripts,
            // so the current values become the new baseline.
            UpdateAfterCallBack = true;
            Anthem.Manager.IncludePageScripts = true;
        }
    }
}
