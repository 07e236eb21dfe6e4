/*
 * Runs the example Default.aspx through ExampleSite and checks the rendered HTML with regular
 * expressions: the attributes of the form tag, and the script that DirtyPanel writes to record the
 * values it was posted. Each test starts from a fresh GET, and the postback tests send that page's
 * hidden fields back with their own values. Anthem.Manager.IncludePageScripts is static and lives
 * in the hosted domain, so its value carries over between tests. SaveResetsThePanel therefore sets
 * it first.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ExamplePageTests
    {
        private static string FormTag(string page)
        {
            // Takes the first opening form tag only; the tests check its attributes, not the
            // form's content.
            return Regex.Match(page, "<form [^>]*>").Value;
        }

        [Fact]
        public void CoolFormPostsBackToTheRawRequestAddress()
        {
            string form = FormTag(ExampleSite.Get("x=1&y=2"));

            // Exactly one method attribute, so the form never writes method twice.
            Assert.Single(Regex.Matches(form, "method="));
            Assert.Contains("method=\"post\"", form);
            // The action keeps the requested query, with its ampersand HTML-encoded as &amp;.
            Assert.Contains("action=\"/Default.aspx?x=1&amp;y=2\"", form);
            // The name holds an absolute http address ending in /Default with the same query.
            Assert.Matches("name=\"http://[^\"]*/Default\\?x=1&amp;y=2\"", form);
            Assert.Contains("id=\"form1\"", form);
        }

        [Fact]
        public void SelectiveWriterRewritesOneAttributeDropsAnotherAndKeepsTheRest()
        {
            string form = FormTag(ExampleSite.Get(""));

            Assert.Contains("class=\"rewritten\"", form);
            Assert.DoesNotContain("title=", form);
            Assert.Contains("method=\"post\"", form);
        }

        [Fact]
        public void DirtyPanelKeepsItsMessageAndTakesPostedValuesAsBaseline()
        {
            string first = ExampleSite.Get("");
            Assert.Contains("oEvent.returnValue = 'Leave? now';", first);

            // Posted text is expected back as a JavaScript string literal: it's \ </b> becomes
            // 'it\'s \\ <\/b>'. The list is listed by its selected index (Large gives 1), the
            // checkbox as true, and colour=blue marks the red radio false and the blue one true.
            string page = ExampleSite.PostBack(first, "text", "it's \\ </b>", "list", "Large", "check", "on", "colour", "blue");

            Assert.Contains("function IsDirty()", page);
            Assert.Contains("oEvent.returnValue = 'Leave? now';", page);
            Assert.Contains("controls[0] = 'text';values[0] = 'it\\'s \\\\ <\\/b>';", page);
            Assert.Contains("controls[1] = 'list';values[1] = 1;", page);
            Assert.Contains("controls[2] = 'check';values[2] = true;", page);
            Assert.Contains("controls[3] = 'red';values[3] = false;", page);
            Assert.Contains("controls[4] = 'blue';values[4] = true;", page);
            // The hidden note field is not rendered, so it is not listed.
            Assert.DoesNotContain("'note'", page);
        }

        [Fact]
        public void SaveResetsThePanel()
        {
            // Cleared first, so a true value afterwards can only come from the save postback.
            ExampleSite.Host.IncludePageScripts = false;

            ExampleSite.PostBack(ExampleSite.Get(""), "text", "first", "list", "Small", "colour", "red", "save", "Save");

            Assert.True(ExampleSite.Host.PanelUpdateAfterCallBack);
            Assert.True(ExampleSite.Host.IncludePageScripts);
        }
    }
}
