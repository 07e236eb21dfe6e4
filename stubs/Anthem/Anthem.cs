// Stand-in for Anthem.NET, the callback framework that DirtyPanel builds on, which no registry
// serves. It holds only the members DirtyPanel calls; the callback machinery is not rebuilt.
namespace Anthem
{
    public class Panel : System.Web.UI.WebControls.Panel
    {
        private bool _updateAfterCallBack;

        /// <summary>
        /// Whether the panel is rendered again after a callback.
        /// </summary>
        public bool UpdateAfterCallBack
        {
            get { return _updateAfterCallBack; }
            set { _updateAfterCallBack = value; }
        }
    }

    public static class Manager
    {
        /// <summary>
        /// Whether a callback's response carries the page's scripts.
        /// </summary>
        public static bool IncludePageScripts;
    }
}
