/*
 * A designer whose design-time error view is a placeholder showing the exception message and stack
 * trace in bold red.
 */
using System;
using System.Web.UI.Design;

namespace Syderel.D {
	public class GenericControlDesigner : ControlDesigner {
		public GenericControlDesigner() : base() {
		}

	    protected override string GetErrorDesignTimeHtml(Exception e)
        {
            return CreatePlaceHolderDesignTimeHtml("<span style=\"font-weight:bold; color:Red; \">hello" + e.Message + "<br>" + e.StackTrace + "</span>");
        }
    }
}
