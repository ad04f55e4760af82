/*
 * Runs sessions for plugin 'CIP6471' against a small model: part 1 carries a bolt array 11 and is
 * the main part of assembly 100. The tests check the mark content, the leader and underline lines,
 * and the underline length. That length is compared with text widths measured through
 * System.Drawing at height 3.5 and scaled by 10. The last test points XDG_CONFIG_HOME at a
 * temporary folder to read the error log that a failed run writes.
 */
using System;
using System.IO;
using System.Linq;
using Tekla.Structures.Drawing;
using Xunit;
using static SelreVio.Tests.Host;
using Line = Tekla.Structures.Drawing.Line;
using Point = Tekla.Structures.Geometry3d.Point;

namespace SelreVio.Tests
{
    public class MarkTests
    {
        /// <summary>
        /// Quoted so that it can be dropped straight into the JSON session as a string value.
        /// </summary>
        private const string Restraint = "'" + PluginStrings.PositionPropertyRestraint + "'";

        // A beam (part 1) with a bolt array (11) in an assembly (100) whose main part it is.
        private static string Session(string attributes, string positionType = Restraint, int partNumber = 3, string part = "1") =>
            $"{{plugin:'CIP6471', scale:10, attributes:{{{attributes}}}, picks:[{{point:[0,0]}}, {{point:[50,20]}}, {{part:{part}}}], " +
            $"parts:[{{id:1, name:'BEAM', material:'S355', prefix:'B', report:{{'{PluginStrings.PositionPropertyQuery}':{positionType}, " +
            $"'{PluginStrings.AssemblyPositionQuery}':12, '{PluginStrings.PositionPropertyNumberQuery}':{partNumber}, '{PluginStrings.AssemblyPositionNumberQuery}':12, " +
            $"'{PluginStrings.CommonNamePropertyQuery}':'B-3'}}, user:{{'{PluginStrings.UserPropertyPrefixed}1':'beam note'}}, bolts:[{{id:11, size:20, tolerance:2}}], " +
            $"assembly:{{id:100, prefix:'A', name:'FRAME', user:{{'{PluginStrings.UserPropertyPrefixed}1':'frame note'}}, mainPart:1}}}}]}}";

        /// <summary>
        /// Each content element's string form names its kind and value, such as "attribute X" or
        /// "text \"Y\"".
        /// </summary>
        private static string[] Content(Mark mark) => mark.Attributes.Content.Select(c => c.ToString()).ToArray();

        // The underline runs from the leader end for the text width, and the labels centre on it.
        private static double AssertLabelsCentredOnUnderline(double endX, params Point[] labels)
        {
            var underline = Drawn<Line>()[1];
            Assert.Equal(endX, underline.StartPoint.X);
            foreach (var label in labels)
                Assert.Equal((underline.StartPoint.X + underline.EndPoint.X) / 2, label.X, 3);
            // The first label sits above the leader end at Y 20 and the last sits below it.
            Assert.True(labels[0].Y > 20 && 20 > labels.Last().Y);
            return Math.Abs(underline.EndPoint.X - underline.StartPoint.X);
        }

        private static double Width(string text)
        {
            using var image = new System.Drawing.Bitmap(1, 1);
            using var graphics = System.Drawing.Graphics.FromImage(image);
            // The width is truncated to a whole number before scaling by 10, so it matches the
            // plugin's underline length exactly and no tolerance is needed.
            return (int)graphics.MeasureString(text, new System.Drawing.Font(PluginStrings.DefaultFontName, 3.5f)).Width * 10;
        }

        [Fact]
        public void PartMarkLabelsPositionAboveAndMaterialBelow()
        {
            Assert.True(Run(Session("MarkLineEndType:1")));

            var marks = Drawn<Mark>();
            Assert.Equal(2, marks.Length);
            Assert.All(marks, m => Assert.Equal(1, m.ModelObject.ModelIdentifier.ID));
            // The default part number 3 is smaller than the assembly number 12, so the part number
            // query is shown.
            Assert.Equal(new[] { $"text \"{PluginStrings.PositionPropertyNumber}\"", "attribute " + PluginStrings.PositionPropertyNumberQuery }, Content(marks[0]));
            Assert.Equal(new[] { "property Material" }, Content(marks[1]));
            var leader = Drawn<Line>()[0];
            Assert.Equal("Line (0, 0) -> (50, 20), SolidLine colour 0, arrowhead ClosedDot 3 x 1.2 at Start", leader.ToString());
            var width = AssertLabelsCentredOnUnderline(50, marks[0].InsertionPoint, marks[1].InsertionPoint);
            // The underline takes the wider of the two labels: the formatted position 12 or the
            // material S355.
            Assert.Equal(Math.Max(Width(string.Format(PluginStrings.PositionFormatted, 12)), Width("S355")), width);
        }

        [Fact]
        public void BoltMarkAddsTheHolesAndLabelsTheBoltArray()
        {
            Assert.True(Run(Session("MarkType:1")));

            var marks = Drawn<Mark>();
            // Skip(2) passes over the leading position elements, which the other tests already
            // cover.
            Assert.Equal(new[] { "space", $"text \"{PluginStrings.QuantityPrefixed}\"", "property Material", $"text \"{PluginStrings.HolesSuffix}\"" }, Content(marks[0]).Skip(2));
            Assert.Equal(11, marks[1].ModelObject.ModelIdentifier.ID);
            // The hole diameter in the label is 22, from bolt size 20 plus tolerance 2.
            Assert.Equal(new[] { $"text \"{PluginStrings.BoltStarter}\"", $"symbol {PluginStrings.NportalSymbolFont}@0 colour 0 height 3.5", "property HoleDiameter" }, Content(marks[1]));
            var width = AssertLabelsCentredOnUnderline(50, marks[0].InsertionPoint, marks[1].InsertionPoint);
            var top = string.Format(PluginStrings.PositionFormatted, 12) + PluginStrings.QuantityFormatted + "S355" + PluginStrings.HolesSuffix;
            Assert.Equal(Math.Max(Width(top), Width(string.Format(PluginStrings.BoltPropertyFormatted, 22))), width);
        }

        [Fact]
        public void TextMarkPutsBothTextsOnTheLeaderSide()
        {
            Assert.True(Run("{plugin:'CIP6471', scale:10, attributes:{MarkType:2, TextAbove:'TOP', TextBelow:'BOTTOM', MarkLineEndType:2}, picks:[{point:[0,0]}, {point:[-50,20]}]}"));

            var texts = Drawn<Text>();
            Assert.Equal(new[] { "TOP", "BOTTOM" }, texts.Select(t => t.TextString));
            Assert.All(texts, t => Assert.False(t.Attributes.TransparentBackground));
            var arrowhead = Drawn<Line>()[0].Attributes.Arrowhead;
            // MarkLineEndType 2 gives a 3 by 1 horizontal arrow, while type 1 gives a 3 by 1.2
            // closed dot.
            Assert.Equal((ArrowheadTypes.THorizontalArrow, 3.0, 1.0), (arrowhead.Head, arrowhead.Width, arrowhead.Height));
            Assert.Equal(Width("BOTTOM"), AssertLabelsCentredOnUnderline(-50, texts[0].InsertionPoint, texts[1].InsertionPoint));
            // The leader ends left of the first pick, so the underline extends further left from
            // -50.
            Assert.True(Drawn<Line>()[1].EndPoint.X < -50);
        }

        [Fact]
        public void AttributeMarkShowsTheAssemblyName()
        {
            // ContentType 2 takes the assembly name, so the underline is as wide as "FRAME".
            Assert.True(Run(Session("MarkType:3, ContentType:2")));

            var mark = Assert.Single(Drawn<Mark>());
            Assert.Equal(new[] { "attribute " + PluginStrings.AssemblyName }, Content(mark));
            Assert.False(mark.Attributes.TransparentBackground);
            Assert.Equal(Width("FRAME"), Math.Abs(Drawn<Line>()[1].EndPoint.X - 50));
        }

        [Theory]
        [InlineData(1, PluginStrings.AssemblyPositionPrefix, "A")]
        [InlineData(3, PluginStrings.UserPropertyPrefixText + "1", "frame note")]
        [InlineData(4, PluginStrings.MainMarkPrefix, "B")]
        [InlineData(5, PluginStrings.MainMarkName, "BEAM")]
        [InlineData(6, PluginStrings.MainMarkUserPropertyPrefix + "1", "beam note")]
        [InlineData(7, null, "")]
        public void AttributeMarkContentTypes(int contentType, string element, string value)
        {
            Assert.True(Run(Session($"MarkType:3, ContentType:{contentType}, AttributeName:'1'")));

            // Content type 7 yields no content, and the measured width of an empty value then
            // fixes the underline length.
            Assert.Equal(element == null ? new string[0] : new[] { "attribute " + element }, Content(Assert.Single(Drawn<Mark>())));
            Assert.Equal(Width(value), Math.Abs(Drawn<Line>()[1].EndPoint.X - 50));
        }

        [Theory]
        [InlineData(PluginStrings.PositionPropertyRestrained, 1)]
        [InlineData(PluginStrings.PositionPropertyPrefix, 2)]
        [InlineData(PluginStrings.PositionPropertyPostfix, 3)]
        [InlineData(PluginStrings.AssemblyPositionPropertyRestraint, 5)]
        [InlineData(PluginStrings.AssemblyPositionPropertyPrefix, 6)]
        [InlineData(PluginStrings.AssemblyPositionPropertyPostfix, 7)]
        [InlineData("OTHER", null)]
        public void PositionTypeChoosesTheMarkSymbol(string positionType, int? symbol)
        {
            Assert.True(Run(Session("", $"'{positionType}'")));

            // The position type only chooses the symbol index. An unknown type drops the symbol
            // and keeps the common-name attribute.
            var expected = new[] { $"symbol {PluginStrings.NportalSymbolFont}@{symbol} colour 0 height 3.5", "attribute " + PluginStrings.CommonNamePropertyQuery };
            Assert.Equal(expected.Skip(symbol.HasValue ? 0 : 1), Content(Drawn<Mark>()[0]));
            Assert.Equal(Math.Max(Width(PluginStrings.PositionPropertySimple + "B-3"), Width("S355")), Math.Abs(Drawn<Line>()[1].EndPoint.X - 50));
        }

        [Fact]
        public void RestrainedPositionShowsTheAssemblyNumberUnlessThePartNumberIsSmaller()
        {
            // When the part number 12 equals the assembly number 12, the assembly number query is
            // used instead.
            Assert.True(Run(Session("", partNumber: 12)));

            Assert.Equal("attribute " + PluginStrings.AssemblyPositionNumberQuery, Content(Drawn<Mark>()[0])[1]);
        }

        [Fact]
        public void AFailedMarkIsWrittenToTheErrorLog()
        {
            // A fresh folder keeps this run's log on its own, so exactly one file is expected.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            try
            {
                // The third pick is the bolt array, not a part.
                Assert.False(Run(Session("MarkType:0", part: "11")));
            }
            finally
            {
                // Restored in finally so that other tests still see the original configuration
                // home even when the assertion throws.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            }

            // The log lands under temp/CI_logs of the redirected folder and records the level, the
            // exception type and the stack frame in CIMarkPlugin.Run.
            var log = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(folder, "temp", "CI_logs"))));
            Assert.Contains("|ERROR|" + PluginStrings.ApplicationDataFolderPathName, log);
            Assert.Contains("NullReferenceException", log);
            Assert.Contains("at SelreVio.CIMarkPlugin.Run", log);
            Directory.Delete(folder, true);
        }
    }
}
