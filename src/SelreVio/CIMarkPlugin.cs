/*
 * Draws leader-style marks on an open Tekla drawing from two picked points and a picked part.
 * DefineInput collects the start point, the end point and the part, in that order. Run then fills
 * unset dialog values with defaults and dispatches on MarkType to one of three drawing routines.
 * Each routine measures its label with System.Drawing to size an underline, centres the label over
 * that underline at the end point, and draws a leader from the start point whose head
 * SetLineEndStyle chooses. Every routine reads the shared pluginData instance, which
 * PreProcessProperties edits in place before any drawing happens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Support;
using Tekla.Structures.Drawing;
using Tekla.Structures.Drawing.Tools;
using Tekla.Structures.Drawing.UI;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using static Tekla.Structures.Drawing.PropertyElement;
using Point = Tekla.Structures.Geometry3d.Point;

namespace SelreVio
{
    /// <summary>
    /// The update mode attribute sets when Tekla re-runs the plugin, and the user interface
    /// attribute names the dialog window by its full type name.
    /// </summary>
    [Plugin("CIP6471")]
    [UpdateMode(DrawingPluginBase.UpdateMode.DRAWING_OPENED)]
	[PluginUserInterface("SelreVio.SelreVioWindow")]
    public class CIMarkPlugin : SelreVioBase
    {
        /// <summary>
        /// Dialog values bound by their StructuresField names. FontBold and FontItalic count as on
        /// only when they equal 1. MarkType, ContentType and MarkLineEndType select branches in
        /// Run, DrawAttributeMark and SetLineEndStyle.
        /// </summary>
        public class SelreVioData
        {
            #region Fields
            [StructuresField("MarkType")]
            public int MarkType;
			[StructuresField("ContentType")]
			public int ContentType;
			[StructuresField("FontName")]
			public string FontName;
			[StructuresField("FontSize")]
			public double FontSize;
			[StructuresField("FontBold")]
			public int FontBold;
			[StructuresField("FontItalic")]
			public int FontItalic;
            [StructuresField("TextColor")]
            public int TextColor;
            [StructuresField("LineColor")]
            public int LineColor;
			[StructuresField("TextLineSpacing")]
			public double TextLineSpacing;
			[StructuresField("TextAbove")]
			public string TextAbove;
			[StructuresField("TextBelow")]
			public string TextBelow;
			[StructuresField("CreationTime")]
			public int CreationTime;
			[StructuresField("AttributeName")]
			public string AttributeName;
            [StructuresField("MarkLineEndType")]
            public int MarkLineEndType;
            [StructuresField("MarkLineDotSize")]
            public double MarkLineDotSize;
            [StructuresField("ArrowLengthSize")]
            public double ArrowLengthSize;
            [StructuresField("ArrowWidthSize")]
            public double ArrowWidthSize;
            #endregion
        }

		#region Variables
		/// <summary>
		/// Every drawing routine reads this instance, and PreProcessProperties writes defaults into
		/// its fields; readonly fixes only the reference, not the contents.
		/// </summary>
		private readonly SelreVioData pluginData;
        #endregion

        #region Constructors
        public CIMarkPlugin(SelreVioData data)
        {
            pluginData = data;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// The pick order fixes the layout that GetParameters reads: index 0 holds the start point
        /// and the view used for drawing, index 1 the end point, and index 2 the part. Any
        /// exception during picking is swallowed and the entries collected so far are returned, so
        /// the list can hold fewer than three items.
        /// </summary>
        public override List<InputDefinition> DefineInput()
        {
			var input = new List<InputDefinition>();
			try
			{
				var drawingHandler = new DrawingHandler();
				// With no drawing connection, an empty list is returned and nothing is picked.
				if (drawingHandler.GetConnectionStatus())
				{
					var picker = drawingHandler.GetPicker();
					picker.PickPoint("Pick first point", out Point startPoint, out ViewBase startView);
					var startPointInputDefinition = InputDefinitionFactory.CreateInputDefinition(startView, startPoint);
					input.Add(startPointInputDefinition);
					picker.PickPoint("Pick second point", out Point endPoint, out ViewBase endView);
					var endPointInputDefinition = InputDefinitionFactory.CreateInputDefinition(endView, endPoint);
					input.Add(endPointInputDefinition);
					picker.PickObject("Pick Part", out DrawingObject part, out ViewBase objectView);
					var partInputDefinition = InputDefinitionFactory.CreateInputDefinition(objectView, part);
					input.Add(partInputDefinition);
				}
			}
			catch (Exception) { }
			return input;
        }

        /// <summary>
        /// Returns true even when MarkType matches no case and nothing is drawn. It returns false
        /// only when a drawing routine throws, after the error has been logged.
        /// </summary>
        public override bool Run(List<InputDefinition> input)
        {
			try
			{
				// Defaults must be filled first, because every branch reads the font, colour and
				// line-end settings directly.
				PreProcessProperties();
				// 0 draws a part mark, 1 draws the same mark with bolt rows, 2 draws free text,
				// and 3 draws an assembly or main-part attribute.
				switch (pluginData.MarkType)
				{
					case 0:
						DrawPartMark(input, false);
						break;
					case 1:
						DrawPartMark(input, true);
						break;
					case 2:
						DrawTextMark(input);
						break;
					case 3:
						DrawAttributeMark(input);
						break;
					default:
						break;
				}
				return true;
			}
			catch (Exception error)
			{
				// The logger is initialised lazily on the first logged error, with its folder
				// under the user's roaming application data.
				var logger = FileLogger.GetInstance();
				if (!logger.IsLoggerReady())
					logger.Initialize(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
				logger.LogError(error, PluginStrings.ApplicationDataFolderPathName);
				return false;
			}
        }

		/// <summary>
		/// Builds a two-row label: a top mark above the underline and a bottom mark below it, plus
		/// the leader and the underline. The drawn content is made of mark elements that the
		/// drawing evaluates. The plain strings built first are used only to measure width and
		/// height.
		/// </summary>
		private void DrawPartMark(List<InputDefinition> input, bool isBoltMark)
		{
			if (GetParameters(input, out View view, out Tekla.Structures.Drawing.Part part, out Point startPoint, out Point endPoint))
			{
				if (model.SelectModelObject(part.ModelIdentifier) is Tekla.Structures.Model.Part modelPart)
				{
					// Only the first BoltArray among the part's bolts is used, and other bolt
					// kinds are skipped. If none is found, boltArray stays null, the bottom row is
					// measured from the material text, and the bottom mark stays attached to the
					// part.
					Tekla.Structures.Model.BoltArray boltArray = null;
					if (isBoltMark)
					{
						var boltEnumerator = modelPart.GetBolts();
						while (boltEnumerator.MoveNext())
						{
							if (boltEnumerator.Current is Tekla.Structures.Model.BoltArray boltA)
							{
								boltArray = boltA;
								break;
							}
						}
					}
					string text = string.Empty;
					string partProperty = string.Empty;
					// partProperty decides both the measured text here and the mark content
					// further down. Both branches compare it against the same PluginStrings
					// constants, so they must be kept in step when either one changes.
					modelPart.GetReportProperty(PluginStrings.PositionPropertyQuery, ref partProperty);
					if (partProperty == PluginStrings.PositionPropertyRestraint)
					{
						var value = 0.0;
						modelPart.GetReportProperty(PluginStrings.AssemblyPositionQuery, ref value);
						text = string.Format(PluginStrings.PositionFormatted, value);
					}
					else
					{
						var value = string.Empty;
						modelPart.GetReportProperty(PluginStrings.CommonNamePropertyQuery, ref value);
						text = PluginStrings.PositionPropertySimple + value;
					}
					// These two rows are used only for sizing; height is taken from the top row
					// alone.
					var topRowText = isBoltMark ? text + PluginStrings.QuantityFormatted + modelPart.Material.MaterialString + PluginStrings.HolesSuffix : text;
					var bottomRowText = isBoltMark && boltArray != null ? string.Format(PluginStrings.BoltPropertyFormatted, boltArray.BoltSize + boltArray.Tolerance) : modelPart.Material.MaterialString;
					GetTextAttributes(out FontAttributes fontAttributes, out System.Drawing.Font font);
					// The wider row sets the underline; for example, a top row of 52 and a bottom
					// row of 38 give 52.
					var maxWidth = Math.Max(MeasureString(topRowText, font), MeasureString(bottomRowText, font));
					var maxHeight = MeasureStringForHeight(topRowText, font);
					font.Dispose();
					// The out object is null when the view holds no drawing object for this part.
					GetMarkModelObject(view, modelPart, out Tekla.Structures.Drawing.ModelObject modelObject);
					var mark = new Mark(modelObject)
					{
						Attributes = { Frame = { Type = FrameTypes.None } }
					};
					// Clearing removes the content a new mark starts with, so only the elements
					// added below appear.
					mark.Attributes.Content.Clear();
					if (partProperty == PluginStrings.PositionPropertyRestraint)
					{
						mark.Attributes.Content.Add(new TextElement(PluginStrings.PositionPropertyNumber) { Font = fontAttributes });
						var positionNumber = 0.0;
						var assemblyPosNumber = 0.0;
						modelPart.GetReportProperty(PluginStrings.PositionPropertyNumberQuery, ref positionNumber);
						modelPart.GetReportProperty(PluginStrings.AssemblyPositionNumberQuery, ref assemblyPosNumber);
						// Shows the element for whichever query returned the smaller number; a tie
						// goes to the assembly query.
						if (positionNumber < assemblyPosNumber)
							mark.Attributes.Content.Add(new UserDefinedElement(PluginStrings.PositionPropertyNumberQuery) { Font = fontAttributes });
						else
							mark.Attributes.Content.Add(new UserDefinedElement(PluginStrings.AssemblyPositionNumberQuery) { Font = fontAttributes });
					}
					else
					{
						// Each matched string maps to a symbol index in the symbol font. With no
						// match, no symbol is added and only the name element is shown.
						int? drawingSymbol = null;
						if (partProperty == PluginStrings.PositionPropertyRestrained)
							drawingSymbol = 1;
						else if (partProperty == PluginStrings.PositionPropertyPrefix)
							drawingSymbol = 2;
						else if (partProperty == PluginStrings.PositionPropertyPostfix)
							drawingSymbol = 3;
						else if (partProperty == PluginStrings.AssemblyPositionPropertyRestraint)
							drawingSymbol = 5;
						else if (partProperty == PluginStrings.AssemblyPositionPropertyPrefix)
							drawingSymbol = 6;
						else if (partProperty == PluginStrings.AssemblyPositionPropertyPostfix)
							drawingSymbol = 7;
						if (drawingSymbol.HasValue)
							mark.Attributes.Content.Add(new SymbolElement(new SymbolInfo(PluginStrings.NportalSymbolFont, drawingSymbol.Value), (DrawingColors)pluginData.TextColor, pluginData.FontSize));
						mark.Attributes.Content.Add(new UserDefinedElement(PluginStrings.CommonNamePropertyQuery) { Font = fontAttributes });
					}
					if (isBoltMark)
					{
						mark.Attributes.Content.Add(new SpaceElement());
						mark.Attributes.Content.Add(new TextElement(PluginStrings.QuantityPrefixed) { Font = fontAttributes });
						mark.Attributes.Content.Add(new PropertyElement(PropertyElementType.PartMarkPropertyElementTypes.Material()) { Font = fontAttributes });
						mark.Attributes.Content.Add(new TextElement(PluginStrings.HolesSuffix) { Font = fontAttributes });
					}
					mark.Placing = new PointPlacing();
					mark.InsertionPoint = new Point(endPoint);
					// Shifts the mark half the underline length along X, toward the side away from
					// the start point. With maxWidth 52 and scale 20, the shift is 520, which
					// centres the mark over a 1040-long underline.
					if (endPoint.X > startPoint.X)
                        mark.InsertionPoint.X += (maxWidth * view.Attributes.Scale) / 2;
                    else
                        mark.InsertionPoint.X -= (maxWidth * view.Attributes.Scale) / 2;
                    // The top row sits above the end point. With scale 20, maxHeight 12 and line
                    // spacing 2, Y moves by -4 + 120 + 20 = 136.
                    mark.InsertionPoint.Y -= 0.2 * view.Attributes.Scale;
					mark.InsertionPoint.Y += maxHeight / 2 * view.Attributes.Scale;
					mark.InsertionPoint.Y += pluginData.TextLineSpacing / 2 * view.Attributes.Scale;
					mark.Insert();
					// The leader and the underline share LineColor, but only the leader gets an
					// end style.
					var line = new Tekla.Structures.Drawing.Line(view, startPoint, endPoint);
					line.Attributes.Line.Type = LineTypes.SolidLine;
					line.Attributes.Line.Color = (DrawingColors)pluginData.LineColor;
					SetLineEndStyle(line);
					line.Insert();
					var vector = new Tekla.Structures.Geometry3d.Vector
					{
						X = maxWidth * view.Attributes.Scale
					};
					// The underline runs from the end point away from the start along X, with
					// length maxWidth times scale. When both X values are equal, it runs toward
					// negative X, matching the mark offset above.
					var underline = new Tekla.Structures.Drawing.Line(view, endPoint, endPoint + (endPoint.X > startPoint.X ? vector : vector * -1));
					underline.Attributes.Line.Type = LineTypes.SolidLine;
					underline.Attributes.Line.Color = (DrawingColors)pluginData.LineColor;
					underline.Insert();
					// For a bolt mark with a bolt array found, the bottom mark is attached to the
					// bolt's drawing object, so its hole diameter element is read from the bolts.
					// Otherwise it stays on the part.
					var bottomMarkModelObject = modelObject;
					if (isBoltMark && boltArray != null)
                        GetMarkModelObject(view, boltArray, out bottomMarkModelObject);
					var bottomMark = new Mark(bottomMarkModelObject)
					{
						Attributes = { Frame = { Type = FrameTypes.None } }
					};
					bottomMark.Attributes.Content.Clear();
					if (isBoltMark)
					{
						bottomMark.Attributes.Content.Add(new TextElement(PluginStrings.BoltStarter) { Font = fontAttributes });
						bottomMark.Attributes.Content.Add(new SymbolElement(new SymbolInfo(PluginStrings.NportalSymbolFont, 0), (DrawingColors)pluginData.TextColor, pluginData.FontSize));
						bottomMark.Attributes.Content.Add(new PropertyElement(PropertyElementType.BoltMarkPropertyElementTypes.HoleDiameter()) { Font = fontAttributes });
					}
					else
						bottomMark.Attributes.Content.Add(new PropertyElement(PropertyElementType.PartMarkPropertyElementTypes.Material()) { Font = fontAttributes });
					bottomMark.Placing = new PointPlacing();
					bottomMark.InsertionPoint = new Point(endPoint);
					if (endPoint.X > startPoint.X)
                        bottomMark.InsertionPoint.X += (maxWidth * view.Attributes.Scale) / 2;
                    else
                        bottomMark.InsertionPoint.X -= (maxWidth * view.Attributes.Scale) / 2;
                    // Mirrors the top row below the end point. With the same numbers, Y moves by
                    // 10 - 120 - 20 = -130.
                    bottomMark.InsertionPoint.Y += 0.5 * view.Attributes.Scale;
					bottomMark.InsertionPoint.Y -= maxHeight / 2 * view.Attributes.Scale;
					bottomMark.InsertionPoint.Y -= pluginData.TextLineSpacing / 2 * view.Attributes.Scale;
					bottomMark.Insert();
				}
			}
		}

		/// <summary>
		/// Places free text as Text objects, not marks, so the text is tied to no part, and the
		/// part at index 2 is ignored. Each row is drawn only when it is non-empty. The leader and
		/// the underline are drawn whenever at least one row is present.
		/// </summary>
		private void DrawTextMark(List<InputDefinition> input)
		{
			if ((!string.IsNullOrEmpty(pluginData.TextAbove) || !string.IsNullOrEmpty(pluginData.TextBelow)) && GetParameters(input, out View view, out Point startPoint, out Point endPoint))
			{
				GetTextAttributes(out FontAttributes fontAttributes, out System.Drawing.Font font);
				var maxWidth = Math.Max(MeasureString(pluginData.TextAbove, font), MeasureString(pluginData.TextBelow, font));
				// Height comes from TextAbove even when only TextBelow is set.
				var maxHeight = MeasureStringForHeight(pluginData.TextAbove, font);
				font.Dispose();
				if (!string.IsNullOrEmpty(pluginData.TextAbove))
				{
					var text = new Text(view, endPoint, pluginData.TextAbove)
					{
						Attributes = { Font = fontAttributes, TransparentBackground = false }
					};
					text.Placing = new PointPlacing();
					text.InsertionPoint = new Point(endPoint);
					if (endPoint.X > startPoint.X)
                        text.InsertionPoint.X += (maxWidth * view.Attributes.Scale) / 2;
                    else
                        text.InsertionPoint.X -= (maxWidth * view.Attributes.Scale) / 2;
					// Uses the same offsets as the top mark of a part mark, so both kinds of label
					// line up alike.
					text.InsertionPoint.Y -= 0.2 * view.Attributes.Scale;
					text.InsertionPoint.Y += maxHeight / 2 * view.Attributes.Scale;
					text.InsertionPoint.Y += pluginData.TextLineSpacing / 2 * view.Attributes.Scale;
					text.Insert();
				}
				var line = new Tekla.Structures.Drawing.Line(view, startPoint, endPoint);
				line.Attributes.Line.Type = LineTypes.SolidLine;
				line.Attributes.Line.Color = (DrawingColors)pluginData.LineColor;
				SetLineEndStyle(line);
				line.Insert();
				var vector = new Tekla.Structures.Geometry3d.Vector
				{
					X = maxWidth * view.Attributes.Scale
				};
				var underline = new Tekla.Structures.Drawing.Line(view, endPoint, endPoint + (endPoint.X > startPoint.X ? vector : vector * -1));
				underline.Attributes.Line.Type = LineTypes.SolidLine;
				underline.Attributes.Line.Color = (DrawingColors)pluginData.LineColor;
				underline.Insert();
				if (!string.IsNullOrEmpty(pluginData.TextBelow))
				{
					var text = new Text(view, endPoint, pluginData.TextBelow) 
					{ 
						Attributes = { Font = fontAttributes, TransparentBackground = false }
					};
					text.Placing = new PointPlacing();
					text.InsertionPoint = new Point(endPoint);
					if (endPoint.X > startPoint.X)
                        text.InsertionPoint.X += (maxWidth * view.Attributes.Scale) / 2;
                    else
                        text.InsertionPoint.X -= (maxWidth * view.Attributes.Scale) / 2;
					text.InsertionPoint.Y += 0.5 * view.Attributes.Scale;
					text.InsertionPoint.Y -= maxHeight / 2 * view.Attributes.Scale;
					text.InsertionPoint.Y -= pluginData.TextLineSpacing / 2 * view.Attributes.Scale;
					text.Insert();
				}
			}
		}

		/// <summary>
		/// Draws a single-row mark from an assembly or main-part attribute chosen by ContentType 1
		/// to 6. Any other value leaves the measured value empty and adds no content element.
		/// </summary>
		private void DrawAttributeMark(List<InputDefinition> input)
		{
			if (GetParameters(input, out View view, out Tekla.Structures.Drawing.Part part, out Point startPoint, out Point endPoint))
			{
				if (model.SelectModelObject(part.ModelIdentifier) is Tekla.Structures.Model.Part modelPart)
				{
					var assemblyObj = modelPart.GetAssembly();
					var attributeValue = string.Empty;
					// The value read here is used only for measuring. Cases 3 and 6 read the user
					// property whose name is AttributeName with a prefix added, and an unset
					// property leaves the value empty.
					switch (pluginData.ContentType)
					{
						case 1:
							attributeValue = assemblyObj.AssemblyNumber.Prefix;
							break;
						case 2:
							attributeValue = assemblyObj.Name;
							break;
						case 3:
							assemblyObj.GetUserProperty(PluginStrings.UserPropertyPrefixed + pluginData.AttributeName, ref attributeValue);
							break;
						case 4:
							attributeValue = (assemblyObj.GetMainPart() as Tekla.Structures.Model.Part).PartNumber.Prefix;
							break;
						case 5:
							attributeValue = (assemblyObj.GetMainPart() as Tekla.Structures.Model.Part).Name;
							break;
						case 6:
							(assemblyObj.GetMainPart() as Tekla.Structures.Model.Part).GetUserProperty(PluginStrings.UserPropertyPrefixed + pluginData.AttributeName, ref attributeValue);
							break;
					}
					GetTextAttributes(out FontAttributes fontAttributes, out System.Drawing.Font font);
					var maxWidth = MeasureString(attributeValue, font);
					var maxHeight = MeasureStringForHeight(attributeValue, font);
					font.Dispose();
					GetMarkModelObject(view, modelPart, out Tekla.Structures.Drawing.ModelObject modelObject);
					var mark = new Mark(modelObject)
					{
						Attributes = { Frame = { Type = FrameTypes.None }, TransparentBackground = false }
					};
					mark.Attributes.Content.Clear();
					// Must match the switch above case by case, or the measured width will not fit
					// the drawn content.
					switch (pluginData.ContentType)
					{
						case 1:
							mark.Attributes.Content.Add(new UserDefinedElement(PluginStrings.AssemblyPositionPrefix) { Font = fontAttributes });
							break;
						case 2:
							mark.Attributes.Content.Add(new UserDefinedElement(PluginStrings.AssemblyName) { Font = fontAttributes });
							break;
						case 3:
							mark.Attributes.Content.Add(new UserDefinedElement(PluginStrings.UserPropertyPrefixText + pluginData.AttributeName) { Font = fontAttributes });
							break;
						case 4:
							mark.Attributes.Content.Add(new UserDefinedElement(PluginStrings.MainMarkPrefix) { Font = fontAttributes });
							break;
						case 5:
							mark.Attributes.Content.Add(new UserDefinedElement(PluginStrings.MainMarkName) { Font = fontAttributes });
							break;
						case 6:
							mark.Attributes.Content.Add(new UserDefinedElement(PluginStrings.MainMarkUserPropertyPrefix + pluginData.AttributeName) { Font = fontAttributes });
							break;
					}
					mark.Placing = new PointPlacing();
					mark.InsertionPoint = new Point(endPoint);
					if (endPoint.X > startPoint.X)
                        mark.InsertionPoint.X += (maxWidth * view.Attributes.Scale) / 2;
                    else
                        mark.InsertionPoint.X -= (maxWidth * view.Attributes.Scale) / 2;
					mark.InsertionPoint.Y -= 0.2 * view.Attributes.Scale;
					mark.InsertionPoint.Y += maxHeight / 2 * view.Attributes.Scale;
					mark.InsertionPoint.Y += pluginData.TextLineSpacing / 2 * view.Attributes.Scale;
					mark.Insert();
					var line = new Tekla.Structures.Drawing.Line(view, startPoint, endPoint);
					line.Attributes.Line.Type = LineTypes.SolidLine;
					line.Attributes.Line.Color = (DrawingColors)pluginData.LineColor;
					SetLineEndStyle(line);
					line.Insert();
					var vector = new Tekla.Structures.Geometry3d.Vector
					{
						X = maxWidth * view.Attributes.Scale
					};
					var underline = new Tekla.Structures.Drawing.Line(view, endPoint, endPoint + (endPoint.X > startPoint.X ? vector : vector * -1));
					underline.Attributes.Line.Type = LineTypes.SolidLine;
					underline.Attributes.Line.Color = (DrawingColors)pluginData.LineColor;
					underline.Insert();
				}
			}
		}

		/// <summary>
		/// The 1x1 bitmap exists only to supply a Graphics object. The width comes back in that
		/// object's page units and is truncated toward zero, so 52.8 becomes 52.
		/// </summary>
		private int MeasureString(string text, System.Drawing.Font font)
		{
			using var image = new Bitmap(1, 1);
			using var graphics = Graphics.FromImage(image);
			var textSize = graphics.MeasureString(text, font);
			return (int)textSize.Width;
		}

		/// <summary>
		/// Measures the same way as MeasureString but returns the height; callers measure only the
		/// top row.
		/// </summary>
		private int MeasureStringForHeight(string text, System.Drawing.Font font)
		{
			using var image = new Bitmap(1, 1);
			using var graphics = Graphics.FromImage(image);
			var textSize = graphics.MeasureString(text, font);
			return (int)textSize.Height;
		}

		/// <summary>
		/// The end style applies to the start of the leader, which is the first picked point; types
		/// other than 1 and 2 draw no head.
		/// </summary>
		private void SetLineEndStyle(Tekla.Structures.Drawing.Line line)
		{
			line.Attributes.Arrowhead.ArrowPosition = ArrowheadPositions.Start;
			switch (pluginData.MarkLineEndType)
			{
				case 1:
					line.Attributes.Arrowhead.Head = ArrowheadTypes.ClosedDot;
					line.Attributes.Arrowhead.Width = pluginData.MarkLineDotSize;
					// The dot height is the width divided by 2.5, so the default size of 3 gives a
					// height of 1.2.
					line.Attributes.Arrowhead.Height = pluginData.MarkLineDotSize / 2.5;
					break;
				case 2:
					line.Attributes.Arrowhead.Head = ArrowheadTypes.THorizontalArrow;
					line.Attributes.Arrowhead.Width = pluginData.ArrowLengthSize;
					line.Attributes.Arrowhead.Height = pluginData.ArrowWidthSize;
					break;
				default:
					line.Attributes.Arrowhead.Head = ArrowheadTypes.NoHead;
					break;
			}
		}

		/// <summary>
		/// Builds two fonts from the same settings. The drawing FontAttributes gets the name with
		/// style suffixes appended, bold first and then italic, together with style flags. The
		/// System.Drawing font keeps the plain name with FontStyle flags and serves only for
		/// measuring. The caller owns the returned Font and must dispose it, as every caller does
		/// after measuring.
		/// </summary>
		private void GetTextAttributes(out FontAttributes fontAttributes, out System.Drawing.Font font)
		{
			var fontName = pluginData.FontName;
			if (pluginData.FontBold == 1)
				fontName += PluginStrings.FontStyleBold;
			if (pluginData.FontItalic == 1)
				fontName += PluginStrings.FontStyleItalic;
			fontAttributes = new FontAttributes((DrawingColors)pluginData.TextColor, pluginData.FontSize, fontName, pluginData.FontItalic == 1, pluginData.FontBold == 1);
			var fontStyle = System.Drawing.FontStyle.Regular;
			// Both flags give Bold|Italic, italic alone gives Italic, bold alone gives Bold, and
			// otherwise the style stays Regular.
			if (pluginData.FontItalic == 1 && pluginData.FontBold == 1)
				fontStyle = System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic;
			else if (pluginData.FontItalic == 1)
				fontStyle = System.Drawing.FontStyle.Italic;
			else if (pluginData.FontBold == 1)
				fontStyle |= System.Drawing.FontStyle.Bold;
			font = new System.Drawing.Font(pluginData.FontName, (float)pluginData.FontSize, fontStyle);
		}

		/// <summary>
		/// Expects at least three entries in DefineInput order. The Count check catches only an
		/// empty list; a shorter list throws on indexing, and the catch turns that into false. It
		/// still returns true when the object at index 2 is not a drawing Part, leaving part null.
		/// </summary>
		private bool GetParameters(List<InputDefinition> input, out View view, out Tekla.Structures.Drawing.Part part, out Point startPoint, out Point endPoint)
		{
			view = null;
			startPoint = null;
			endPoint = null;
			part = null;
			if (input.Count > 0)
			{
				try
				{
					view = InputDefinitionFactory.GetView(input[0]) as View;
					startPoint = InputDefinitionFactory.GetPoint(input[0]);
					endPoint = InputDefinitionFactory.GetPoint(input[1]);
					part = InputDefinitionFactory.GetDrawingObject(input[2]) as Tekla.Structures.Drawing.Part;
					return true;
				}
				catch (Exception) { return false; }
			}
			else
				return false;
		}

		/// <summary>
		/// Works like the overload above but reads only the two points and the view, so any extra
		/// entries are ignored.
		/// </summary>
		private bool GetParameters(List<InputDefinition> input, out View view, out Point startPoint, out Point endPoint)
		{
			view = null;
			startPoint = null;
			endPoint = null;
			if (input.Count > 0)
			{
				try
				{
					view = InputDefinitionFactory.GetView(input[0]) as View;
					startPoint = InputDefinitionFactory.GetPoint(input[0]);
					endPoint = InputDefinitionFactory.GetPoint(input[1]);
					return true;
				}
				catch (Exception) { return false; }
			}
			else
				return false;
		}

		/// <summary>
		/// Scans the drawing objects that the view returns for the model identifier and keeps the
		/// last one whose ID matches. The out value stays null when none match, and the result says
		/// whether a match was found.
		/// </summary>
		private bool GetMarkModelObject(View view, Tekla.Structures.Model.ModelObject modelObject, out Tekla.Structures.Drawing.ModelObject matchObject)
		{
			matchObject = null;
			var drawingObjectEnumerator = view.GetModelObjects(modelObject.Identifier);
			while (drawingObjectEnumerator.MoveNext())
			{
				if (drawingObjectEnumerator.Current is Tekla.Structures.Drawing.ModelObject drawingObject && drawingObject.ModelIdentifier.ID == modelObject.Identifier.ID)
					matchObject = drawingObject;
			}
			return matchObject != null;
		}

		/// <summary>
		/// IsDefaultValue from the base class decides whether a field is unset, and each unset
		/// field gets a fallback value. Fields not listed here, such as ContentType, TextAbove,
		/// TextBelow, AttributeName and CreationTime, pass through unchanged.
		/// </summary>
		private void PreProcessProperties()
		{
			if (IsDefaultValue(pluginData.MarkType))
                pluginData.MarkType = 0;
			if (IsDefaultValue(pluginData.FontName))
                pluginData.FontName = PluginStrings.DefaultFontName;
			if (IsDefaultValue(pluginData.FontBold))
                pluginData.FontBold = 0;
			if (IsDefaultValue(pluginData.FontItalic))
                pluginData.FontItalic = 0;
			if (IsDefaultValue(pluginData.FontSize))
                pluginData.FontSize = 3.5;
			if (IsDefaultValue(pluginData.TextColor))
                pluginData.TextColor = 0;
			if (IsDefaultValue(pluginData.TextLineSpacing))
                pluginData.TextLineSpacing = 0;
			if (IsDefaultValue(pluginData.LineColor))
                pluginData.LineColor = 0;
            if (IsDefaultValue(pluginData.MarkLineEndType))
                pluginData.MarkLineEndType = 0;
            if (IsDefaultValue(pluginData.MarkLineDotSize))
                pluginData.MarkLineDotSize = 3;
            if (IsDefaultValue(pluginData.ArrowLengthSize))
                pluginData.ArrowLengthSize = 3;
            if (IsDefaultValue(pluginData.ArrowWidthSize))
                pluginData.ArrowWidthSize = 1;
        }
		#endregion
	}
}
