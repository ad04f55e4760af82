/*
 * Covers the plugin 'CIP1631', which reads a JSON buffer shared with the session, and checks that
 * the break-line dialog closes itself once it has loaded.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SelreVio.Tests.Host;

namespace SelreVio.Tests
{
    public class TableAndDialogTests
    {
        [Fact]
        public void TableReaderConsumesTheSharedBufferOnce()
        {
            var plugin = Start("{plugin:'CIP1631', picks:[{point:[0,0]}], buffer:'{\"rows\":[1,2]}'}");
            var input = plugin.DefineInput();

            Assert.True(plugin.Run(input));
            // The first run consumed the buffer, so a second run with the same input has nothing
            // left to read.
            Assert.False(plugin.Run(input));
        }

        [Fact]
        public void TableReaderRejectsTextThatIsNotJson()
        {
            Assert.False(Run("{plugin:'CIP1631', picks:[{point:[0,0]}], buffer:'rows 1 2'}"));
        }

        [Fact]
        public void DialogClosesItselfOnLoad()
        {
            var closedByTimer = false;
            // Fallback that closes any open forms after five seconds, so a dialog that never
            // closes cannot hang the test run.
            using var timer = new Timer { Interval = 5000 };
            timer.Tick += (sender, e) =>
            {
                closedByTimer = true;
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    form.Close();
            };
            timer.Start();

            TeklaStructures.Program.ShowDialog(typeof(CIBreakLinePlugin));

            // Still false only when the dialog closed before the timer fired.
            Assert.False(closedByTimer);
        }
    }
}
