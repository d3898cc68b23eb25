/*
 * Supplies named color swatches grouped into rows, for callers that want a whole palette as a list
 * of color lists. The two static GetColors entry points create a palette object, from either a
 * generic type argument or a runtime Type, and call its GetColorsInternal override. Each palette's
 * override walks its own enum in value order and asks GetColorGradient for one row per enum
 * member, so the row index equals the enum value. The rows are built from static color properties
 * that compute a fresh Color on every read, by parsing hex strings in one palette and by
 * converting 8-bit channel values in the other. No field is declared anywhere, so no state is
 * stored or shared between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELTEZA.UnityUtils
{
	/// <summary>
	/// Static outer type that also holds the abstract base and both concrete palettes as nested
	/// types, so outside code refers to them as ColorPalettes.MaterialColorPalette and
	/// ColorPalettes.FlatColorPalette.
	/// </summary>
	public static class ColorPalettes
	{
		/// <summary>
		/// Compile-time route to a palette. The new() constraint requires a public parameterless
		/// constructor and rules out abstract types such as ColorPalette itself, so creating the
		/// instance cannot fail the way the Type overload can. The result is whatever that
		/// palette's GetColorsInternal returns; for the two palettes here, every call builds new
		/// lists, so a caller may modify them without affecting later calls.
		/// </summary>
		public static List<List<Color>> GetColors<T>() where T : ColorPalette, new()
		{
			// The palette object is used only to reach the virtual GetColorsInternal and is
			// dropped right after the call.
			return new T().GetColorsInternal();
		}
		
		/// <summary>
		/// Runtime route for when the palette is only known as a Type. It returns null rather than
		/// throwing when the type does not derive from ColorPalette, and a null argument also
		/// yields null because IsAssignableFrom returns false for null. A type that passes the
		/// check must still be concrete and have a public parameterless constructor, or
		/// Activator.CreateInstance throws. This includes typeof(ColorPalette) itself, which passes
		/// the check but is abstract.
		/// </summary>
		public static List<List<Color>> GetColors(Type type)
		{
			// Example: typeof(FlatColorPalette) passes and yields its 20 rows, and typeof(string)
			// fails and falls through to null. A class derived from either palette also passes,
			// because IsAssignableFrom accepts derived types.
			if (typeof(ColorPalette).IsAssignableFrom(type))
				return ((ColorPalette) Activator.CreateInstance(type)).GetColorsInternal();
			// Callers must check for null here, since it is the only sign that the type was
			// rejected; no error is logged for this case.
			return null;
		}

		/// <summary>
		/// Base type for palettes. A subclass supplies its rows through GetColorsInternal, and both
		/// GetColors overloads create an instance of the subclass only to make that one call. It is
		/// public and nested, so other code can derive further palettes that GetColors will accept.
		/// </summary>
		public abstract class ColorPalette
		{
			/// <summary>
			/// As the two overrides below show, the contract is an outer list with one inner list
			/// per color family, each inner list ordered by shade number. Inner lists may differ in
			/// length between rows, so callers cannot assume a rectangular table.
			/// </summary>
			public abstract List<List<Color>> GetColorsInternal();

		}

		#region Material Colors

		/// <summary>
		/// Palette whose colors come from "#RRGGBB" strings parsed by Full. Its 20 families give a
		/// ragged result. There are 16 rows of 14 colors (ten numbered shades followed by four A
		/// entries), three rows of 10 colors (Brown, Grey and BlueGrey) and one row of 2 colors
		/// (white, then black).
		/// </summary>
		public class MaterialColorPalette : ColorPalette
		{
			/// <summary>
			/// The declared order matters because GetColorsInternal emits rows in enum value order,
			/// so member N becomes row N of the result. Reordering or inserting members shifts the
			/// row index for every caller that reads the outer list by position. A new member also
			/// needs a matching case in GetColorGradient; otherwise it reaches the default branch
			/// and a null row is added.
			/// </summary>
			public enum MaterialColorType
			{
				Red,
				Pink,
				Purple,
				DeepPurple,
				Indigo,
				Blue,
				LightBlue,
				Cyan,
				Teal,
				Green,
				LightGreen,
				Lime,
				Yellow,
				Amber,
				Orange,
				DeepOrange,
				Brown,
				Grey,
				BlueGrey,
				/// <summary>
				/// BlackWhite has no numbered shades, and its row holds only white followed by
				/// black, so it is the two-entry row at index 19.
				/// </summary>
				BlackWhite
			}
			
			/// <summary>
			/// Builds the full table, with Red at index 0 through BlackWhite at index 19.
			/// Enum.GetValues returns members sorted by their underlying value, which matches the
			/// declared order here because no member has an explicit value.
			/// </summary>
			public override List<List<Color>> GetColorsInternal()
			{

				// The outer list gains exactly one entry per enum member. No row is skipped even
				// if a gradient comes back null, so the 20 positions stay aligned with the enum.
				var colors = new List<List<Color>>();
				
				foreach(MaterialColorType materialColorType in Enum.GetValues(typeof(MaterialColorType)))
				{
					// Each call builds a new list and reads every property named in it, which
					// parses the hex strings again. One call of this method therefore parses 16 ×
					// 14 + 3 × 10 + 2 = 256 strings.
					colors.Add(GetColorGradient(materialColorType));
				}
				
				return colors;
			}
			
			/// <summary>
			/// Returns one family as a new list, or null for a value outside the enum such as
			/// (MaterialColorType)99. Indices 0–9 hold shades 1–10, and for the families that have
			/// them, indices 10–13 hold A1–A4. For example,
			/// GetColorGradient(MaterialColorType.Red)[5] is red6 and [10] is redA1.
			/// </summary>
			public static List<Color> GetColorGradient(MaterialColorType materialColorType)
			{
				// Only the defined members have cases. Any integer cast to the enum that matches
				// none of them falls to default.
				switch(materialColorType)
				{
					case MaterialColorType.Red:
                        // The numbered values run from pale red1 "#FFEBEE" to dark red10
                        // "#B71C1C", and the A block follows them as a separate group. Index 9 and
                        // index 10 therefore belong to different runs, and code that wants only
                        // the ten-step ramp must stop at index 9.
                        return new List<Color> { red1, red2, red3, red4, red5, red6, red7, red8, red9, red10, redA1, redA2, redA3, redA4 };
					case MaterialColorType.Pink:
                        return new List<Color> { pink1, pink2, pink3, pink4, pink5, pink6, pink7, pink8, pink9, pink10, pinkA1, pinkA2, pinkA3, pinkA4 };
					case MaterialColorType.Purple:
                        return new List<Color> { purple1, purple2, purple3, purple4, purple5, purple6, purple7, purple8, purple9, purple10, purpleA1, purpleA2, purpleA3, purpleA4 };
					case MaterialColorType.DeepPurple:
                        return new List<Color> { deepPurple1, deepPurple2, deepPurple3, deepPurple4, deepPurple5, deepPurple6, deepPurple7, deepPurple8, deepPurple9, deepPurple10, deepPurpleA1, deepPurpleA2, deepPurpleA3, deepPurpleA4 };
					case MaterialColorType.Indigo:
                        return new List<Color> { indigo1, indigo2, indigo3, indigo4, indigo5, indigo6, indigo7, indigo8, indigo9, indigo10, indigoA1, indigoA2, indigoA3, indigoA4 };
					case MaterialColorType.Blue:
                        return new List<Color> { blue1, blue2, blue3, blue4, blue5, blue6, blue7, blue8, blue9, blue10, blueA1, blueA2, blueA3, blueA4 };
					case MaterialColorType.LightBlue:
                        return new List<Color> { lightBlue1, lightBlue2, lightBlue3, lightBlue4, lightBlue5, lightBlue6, lightBlue7, lightBlue8, lightBlue9, lightBlue10, lightBlueA1, lightBlueA2, lightBlueA3, lightBlueA4 };
					case MaterialColorType.Cyan:
                        return new List<Color> { cyan1, cyan2, cyan3, cyan4, cyan5, cyan6, cyan7, cyan8, cyan9, cyan10, cyanA1, cyanA2, cyanA3, cyanA4 };
					case MaterialColorType.Teal:
                        return new List<Color> { teal1, teal2, teal3, teal4, teal5, teal6, teal7, teal8, teal9, teal10, tealA1, tealA2, tealA3, tealA4 };
					case MaterialColorType.Green:
                        return new List<Color> { green1, green2, green3, green4, green5, green6, green7, green8, green9, green10, greenA1, greenA2, greenA3, greenA4 };
					case MaterialColorType.LightGreen:
                        return new List<Color> { lightGreen1, lightGreen2, lightGreen3, lightGreen4, lightGreen5, lightGreen6, lightGreen7, lightGreen8, lightGreen9, lightGreen10, lightGreenA1, lightGreenA2, lightGreenA3, lightGreenA4 };
					case MaterialColorType.Lime:
                        return new List<Color> { lime1, lime2, lime3, lime4, lime5, lime6, lime7, lime8, lime9, lime10, limeA1, limeA2, limeA3, limeA4 };
					case MaterialColorType.Yellow:
                        return new List<Color> { yellow1, yellow2, yellow3, yellow4, yellow5, yellow6, yellow7, yellow8, yellow9, yellow10, yellowA1, yellowA2, yellowA3, yellowA4 };
					case MaterialColorType.Amber:
                        return new List<Color> { amber1, amber2, amber3, amber4, amber5, amber6, amber7, amber8, amber9, amber10, amberA1, amberA2, amberA3, amberA4 };
					case MaterialColorType.Orange:
                        return new List<Color> { orange1, orange2, orange3, orange4, orange5, orange6, orange7, orange8, orange9, orange10, orangeA1, orangeA2, orangeA3, orangeA4 };
					case MaterialColorType.DeepOrange:
                        return new List<Color> { deepOrange1, deepOrange2, deepOrange3, deepOrange4, deepOrange5, deepOrange6, deepOrange7, deepOrange8, deepOrange9, deepOrange10, deepOrangeA1, deepOrangeA2, deepOrangeA3, deepOrangeA4 };
					case MaterialColorType.Brown:
                        // Brown, Grey and BlueGrey have no A entries, so their rows end at index
                        // 9. Code that reads indices 10–13 must check Count first or it will get
                        // an ArgumentOutOfRangeException on these rows.
                        return new List<Color> { brown1, brown2, brown3, brown4, brown5, brown6, brown7, brown8, brown9, brown10 };
					case MaterialColorType.Grey:
                        return new List<Color> { grey1, grey2, grey3, grey4, grey5, grey6, grey7, grey8, grey9, grey10 };
					case MaterialColorType.BlueGrey:
                        return new List<Color> { blueGrey1, blueGrey2, blueGrey3, blueGrey4, blueGrey5, blueGrey6, blueGrey7, blueGrey8, blueGrey9, blueGrey10 };
					case MaterialColorType.BlackWhite:
                        // White comes first, matching the pale-to-dark direction of the numbered
                        // rows.
                        return new List<Color> { white, black };
					default:
						// Logs to Unity's console and breaks instead of throwing, so the caller
						// sees only the null from the final return.
						Debug.LogError($"Unknown material color {materialColorType}");
						break;
				}
				
				// Reached only through the default branch, because every defined case returns
				// directly.
				return null;
			}

			/// <summary>
			/// Converts an HTML-style hex string to a Color every time it is called; nothing is
			/// cached, so every property read below repeats the parse. A six-digit string gets
			/// alpha 1, so "#FFFFFF" gives (1, 1, 1, 1) and "#000000" gives (0, 0, 0, 1).
			/// </summary>
			private static Color Full(string htmlColor)
			{
				Color color;
				// The bool returned by TryParseHtmlString is not checked, so the method returns
				// whatever the out parameter holds. Every string passed below uses the "#RRGGBB"
				// form.
				ColorUtility.TryParseHtmlString(htmlColor, out color);
				return color;
			}

			#region Material Colors Full List

			/// <summary>
			/// These are expression-bodied properties, so each access returns a newly parsed value
			/// and the colors cannot be reassigned at runtime. To change a color, edit its string
			/// here. GetColorGradient refers to them by name, so renaming one means updating its
			/// row list as well.
			/// </summary>
			public static Color red1 => Full("#FFEBEE");
			public static Color red2 => Full("#FFCDD2");
			public static Color red3 => Full("#EF9A9A");
			public static Color red4 => Full("#E57373");
			public static Color red5 => Full("#EF5350");
			/// <summary>
			/// Worked example of the parse: "#F44336" gives channels 244, 67 and 54 out of 255,
			/// which is about (0.957, 0.263, 0.212, 1).
			/// </summary>
			public static Color red6 => Full("#F44336");
			public static Color red7 => Full("#E53935");
			public static Color red8 => Full("#D32F2F");
			public static Color red9 => Full("#C62828");
			public static Color red10 => Full("#B71C1C");
			/// <summary>
			/// The A entries are declared after shade 10 and end up at indices 10–13 of the Red
			/// row.
			/// </summary>
			public static Color redA1 => Full("#FF8A80");
			public static Color redA2 => Full("#FF5252");
			public static Color redA3 => Full("#FF1744");
			public static Color redA4 => Full("#D50000");
			public static Color pink1 => Full("#FCE4EC");
			public static Color pink2 => Full("#F8BBD0");
			public static Color pink3 => Full("#F48FB1");
			public static Color pink4 => Full("#F06292");
			public static Color pink5 => Full("#EC407A");
			public static Color pink6 => Full("#E91E63");
			public static Color pink7 => Full("#D81B60");
			public static Color pink8 => Full("#C2185B");
			public static Color pink9 => Full("#AD1457");
			public static Color pink10 => Full("#880E4F");
			public static Color pinkA1 => Full("#FF80AB");
			public static Color pinkA2 => Full("#FF4081");
			public static Color pinkA3 => Full("#F50057");
			public static Color pinkA4 => Full("#C51162");
			public static Color purple1 => Full("#F3E5F5");
			public static Color purple2 => Full("#E1BEE7");
			public static Color purple3 => Full("#CE93D8");
			public static Color purple4 => Full("#BA68C8");
			public static Color purple5 => Full("#AB47BC");
			public static Color purple6 => Full("#9C27B0");
			public static Color purple7 => Full("#8E24AA");
			public static Color purple8 => Full("#7B1FA2");
			public static Color purple9 => Full("#6A1B9A");
			public static Color purple10 => Full("#4A148C");
			public static Color purpleA1 => Full("#EA80FC");
			public static Color purpleA2 => Full("#E040FB");
			public static Color purpleA3 => Full("#D500F9");
			public static Color purpleA4 => Full("#AA00FF");
			public static Color deepPurple1 => Full("#EDE7F6");
			public static Color deepPurple2 => Full("#D1C4E9");
			public static Color deepPurple3 => Full("#B39DDB");
			public static Color deepPurple4 => Full("#9575CD");
			public static Color deepPurple5 => Full("#7E57C2");
			public static Color deepPurple6 => Full("#673AB7");
			public static Color deepPurple7 => Full("#5E35B1");
			public static Color deepPurple8 => Full("#512DA8");
			public static Color deepPurple9 => Full("#4527A0");
			public static Color deepPurple10 => Full("#311B92");
			public static Color deepPurpleA1 => Full("#B388FF");
			public static Color deepPurpleA2 => Full("#7C4DFF");
			public static Color deepPurpleA3 => Full("#651FFF");
			public static Color deepPurpleA4 => Full("#6200EA");
			public static Color indigo1 => Full("#E8EAF6");
			public static Color indigo2 => Full("#C5CAE9");
			public static Color indigo3 => Full("#9FA8DA");
			public static Color indigo4 => Full("#7986CB");
			public static Color indigo5 => Full("#5C6BC0");
			public static Color indigo6 => Full("#3F51B5");
			public static Color indigo7 => Full("#3949AB");
			public static Color indigo8 => Full("#303F9F");
			public static Color indigo9 => Full("#283593");
			public static Color indigo10 => Full("#1A237E");
			public static Color indigoA1 => Full("#8C9EFF");
			public static Color indigoA2 => Full("#536DFE");
			public static Color indigoA3 => Full("#3D5AFE");
			public static Color indigoA4 => Full("#304FFE");
			public static Color blue1 => Full("#E3F2FD");
			public static Color blue2 => Full("#BBDEFB");
			public static Color blue3 => Full("#90CAF9");
			public static Color blue4 => Full("#64B5F6");
			public static Color blue5 => Full("#42A5F5");
			public static Color blue6 => Full("#2196F3");
			public static Color blue7 => Full("#1E88E5");
			public static Color blue8 => Full("#1976D2");
			public static Color blue9 => Full("#1565C0");
			public static Color blue10 => Full("#0D47A1");
			public static Color blueA1 => Full("#82B1FF");
			public static Color blueA2 => Full("#448AFF");
			public static Color blueA3 => Full("#2979FF");
			public static Color blueA4 => Full("#2962FF");
			public static Color lightBlue1 => Full("#E1F5FE");
			public static Color lightBlue2 => Full("#B3E5FC");
			public static Color lightBlue3 => Full("#81D4FA");
			public static Color lightBlue4 => Full("#4FC3F7");
			public static Color lightBlue5 => Full("#29B6F6");
			public static Color lightBlue6 => Full("#03A9F4");
			public static Color lightBlue7 => Full("#039BE5");
			public static Color lightBlue8 => Full("#0288D1");
			public static Color lightBlue9 => Full("#0277BD");
			public static Color lightBlue10 => Full("#01579B");
			public static Color lightBlueA1 => Full("#80D8FF");
			public static Color lightBlueA2 => Full("#40C4FF");
			public static Color lightBlueA3 => Full("#00B0FF");
			public static Color lightBlueA4 => Full("#0091EA");
			public static Color cyan1 => Full("#E0F7FA");
			public static Color cyan2 => Full("#B2EBF2");
			public static Color cyan3 => Full("#80DEEA");
			public static Color cyan4 => Full("#4DD0E1");
			public static Color cyan5 => Full("#26C6DA");
			public static Color cyan6 => Full("#00BCD4");
			public static Color cyan7 => Full("#00ACC1");
			public static Color cyan8 => Full("#0097A7");
			public static Color cyan9 => Full("#00838F");
			public static Color cyan10 => Full("#006064");
			public static Color cyanA1 => Full("#84FFFF");
			public static Color cyanA2 => Full("#18FFFF");
			public static Color cyanA3 => Full("#00E5FF");
			public static Color cyanA4 => Full("#00B8D4");
			public static Color teal1 => Full("#E0F2F1");
			public static Color teal2 => Full("#B2DFDB");
			public static Color teal3 => Full("#80CBC4");
			public static Color teal4 => Full("#4DB6AC");
			public static Color teal5 => Full("#26A69A");
			public static Color teal6 => Full("#009688");
			public static Color teal7 => Full("#00897B");
			public static Color teal8 => Full("#00796B");
			public static Color teal9 => Full("#00695C");
			public static Color teal10 => Full("#004D40");
			public static Color tealA1 => Full("#A7FFEB");
			public static Color tealA2 => Full("#64FFDA");
			public static Color tealA3 => Full("#1DE9B6");
			public static Color tealA4 => Full("#00BFA5");
			public static Color green1 => Full("#E8F5E9");
			public static Color green2 => Full("#C8E6C9");
			public static Color green3 => Full("#A5D6A7");
			public static Color green4 => Full("#81C784");
			public static Color green5 => Full("#66BB6A");
			public static Color green6 => Full("#4CAF50");
			public static Color green7 => Full("#43A047");
			public static Color green8 => Full("#388E3C");
			public static Color green9 => Full("#2E7D32");
			public static Color green10 => Full("#1B5E20");
			public static Color greenA1 => Full("#B9F6CA");
			public static Color greenA2 => Full("#69F0AE");
			public static Color greenA3 => Full("#00E676");
			public static Color greenA4 => Full("#00C853");
			public static Color lightGreen1 => Full("#F1F8E9");
			public static Color lightGreen2 => Full("#DCEDC8");
			public static Color lightGreen3 => Full("#C5E1A5");
			public static Color lightGreen4 => Full("#AED581");
			public static Color lightGreen5 => Full("#9CCC65");
			public static Color lightGreen6 => Full("#8BC34A");
			public static Color lightGreen7 => Full("#7CB342");
			public static Color lightGreen8 => Full("#689F38");
			public static Color lightGreen9 => Full("#558B2F");
			public static Color lightGreen10 => Full("#33691E");
			public static Color lightGreenA1 => Full("#CCFF90");
			public static Color lightGreenA2 => Full("#B2FF59");
			public static Color lightGreenA3 => Full("#76FF03");
			public static Color lightGreenA4 => Full("#64DD17");
			public static Color lime1 => Full("#F9FBE7");
			public static Color lime2 => Full("#F0F4C3");
			public static Color lime3 => Full("#E6EE9C");
			public static Color lime4 => Full("#DCE775");
			public static Color lime5 => Full("#D4E157");
			public static Color lime6 => Full("#CDDC39");
			public static Color lime7 => Full("#C0CA33");
			public static Color lime8 => Full("#AFB42B");
			public static Color lime9 => Full("#9E9D24");
			public static Color lime10 => Full("#827717");
			public static Color limeA1 => Full("#F4FF81");
			public static Color limeA2 => Full("#EEFF41");
			public static Color limeA3 => Full("#C6FF00");
			public static Color limeA4 => Full("#AEEA00");
			public static Color yellow1 => Full("#FFFDE7");
			public static Color yellow2 => Full("#FFF9C4");
			public static Color yellow3 => Full("#FFF59D");
			public static Color yellow4 => Full("#FFF176");
			public static Color yellow5 => Full("#FFEE58");
			public static Color yellow6 => Full("#FFEB3B");
			public static Color yellow7 => Full("#FDD835");
			public static Color yellow8 => Full("#FBC02D");
			public static Color yellow9 => Full("#F9A825");
			public static Color yellow10 => Full("#F57F17");
			public static Color yellowA1 => Full("#FFFF8D");
			public static Color yellowA2 => Full("#FFFF00");
			public static Color yellowA3 => Full("#FFEA00");
			public static Color yellowA4 => Full("#FFD600");
			public static Color amber1 => Full("#FFF8E1");
			public static Color amber2 => Full("#FFECB3");
			public static Color amber3 => Full("#FFE082");
			public static Color amber4 => Full("#FFD54F");
			public static Color amber5 => Full("#FFCA28");
			public static Color amber6 => Full("#FFC107");
			public static Color amber7 => Full("#FFB300");
			public static Color amber8 => Full("#FFA000");
			public static Color amber9 => Full("#FF8F00");
			public static Color amber10 => Full("#FF6F00");
			public static Color amberA1 => Full("#FFE57F");
			public static Color amberA2 => Full("#FFD740");
			public static Color amberA3 => Full("#FFC400");
			public static Color amberA4 => Full("#FFAB00");
			public static Color orange1 => Full("#FFF3E0");
			public static Color orange2 => Full("#FFE0B2");
			public static Color orange3 => Full("#FFCC80");
			public static Color orange4 => Full("#FFB74D");
			public static Color orange5 => Full("#FFA726");
			public static Color orange6 => Full("#FF9800");
			public static Color orange7 => Full("#FB8C00");
			public static Color orange8 => Full("#F57C00");
			public static Color orange9 => Full("#EF6C00");
			public static Color orange10 => Full("#E65100");
			public static Color orangeA1 => Full("#FFD180");
			public static Color orangeA2 => Full("#FFAB40");
			public static Color orangeA3 => Full("#FF9100");
			public static Color orangeA4 => Full("#FF6D00");
			public static Color deepOrange1 => Full("#FBE9E7");
			public static Color deepOrange2 => Full("#FFCCBC");
			public static Color deepOrange3 => Full("#FFAB91");
			public static Color deepOrange4 => Full("#FF8A65");
			public static Color deepOrange5 => Full("#FF7043");
			public static Color deepOrange6 => Full("#FF5722");
			public static Color deepOrange7 => Full("#F4511E");
			public static Color deepOrange8 => Full("#E64A19");
			public static Color deepOrange9 => Full("#D84315");
			public static Color deepOrange10 => Full("#BF360C");
			public static Color deepOrangeA1 => Full("#FF9E80");
			public static Color deepOrangeA2 => Full("#FF6E40");
			public static Color deepOrangeA3 => Full("#FF3D00");
			public static Color deepOrangeA4 => Full("#DD2C00");
			/// <summary>
			/// Brown, like Grey and BlueGrey below, defines only shades 1–10 and no A block.
			/// </summary>
			public static Color brown1 => Full("#EFEBE9");
			public static Color brown2 => Full("#D7CCC8");
			public static Color brown3 => Full("#BCAAA4");
			public static Color brown4 => Full("#A1887F");
			public static Color brown5 => Full("#8D6E63");
			public static Color brown6 => Full("#795548");
			public static Color brown7 => Full("#6D4C41");
			public static Color brown8 => Full("#5D4037");
			public static Color brown9 => Full("#4E342E");
			public static Color brown10 => Full("#3E2723");
			public static Color grey1 => Full("#FAFAFA");
			public static Color grey2 => Full("#F5F5F5");
			public static Color grey3 => Full("#EEEEEE");
			public static Color grey4 => Full("#E0E0E0");
			public static Color grey5 => Full("#BDBDBD");
			public static Color grey6 => Full("#9E9E9E");
			public static Color grey7 => Full("#757575");
			public static Color grey8 => Full("#616161");
			public static Color grey9 => Full("#424242");
			public static Color grey10 => Full("#212121");
			public static Color blueGrey1 => Full("#ECEFF1");
			public static Color blueGrey2 => Full("#CFD8DC");
			public static Color blueGrey3 => Full("#B0BEC5");
			public static Color blueGrey4 => Full("#90A4AE");
			public static Color blueGrey5 => Full("#78909C");
			public static Color blueGrey6 => Full("#607D8B");
			public static Color blueGrey7 => Full("#546E7A");
			public static Color blueGrey8 => Full("#455A64");
			public static Color blueGrey9 => Full("#37474F");
			public static Color blueGrey10 => Full("#263238");
			/// <summary>
			/// Within this class, only the BlackWhite row uses black and white. They are separate
			/// from Unity's Color.black and Color.white, although parsing "#000000" and "#FFFFFF"
			/// gives the same channel values, (0, 0, 0, 1) and (1, 1, 1, 1).
			/// </summary>
			public static Color black => Full("#000000");
			public static Color white => Full("#FFFFFF");

			#endregion
		}

		#endregion

		#region Flat UI Colors

		/// <summary>
		/// Second palette, built from 8-bit RGBA values instead of hex strings, so no parsing
		/// happens. Each of its 20 families has exactly 10 shades, so unlike the other palette its
		/// result is a uniform 20 × 10 table of 200 colors.
		/// </summary>
		public class FlatColorPalette : ColorPalette
		{
			/// <summary>
			/// As with MaterialColorType, this order fixes row positions: Pomegranate is row 0 and
			/// MidnightBlue is row 19. Adding a member without a case in GetColorGradient puts a
			/// null row in the result.
			/// </summary>
			public enum FlatColorType
			{
				Pomegranate,
				Alizarin,
				Amethyst,
				Wisteria,
				BelizeHole,
				PeterRiver,
				Turquoise,
				GreenSea,
				Nephritis,
				Emerald,
				Sunflower,
				/// <summary>
				/// Orange has the same name as MaterialColorType.Orange, but the two enums are
				/// distinct types. A value of one cannot be passed to the other palette's
				/// GetColorGradient without a cast, and such a cast would pick by number, not by
				/// name.
				/// </summary>
				Orange,
				Carrot,
				Pumpkin,
				Clouds,
				Silver,
				Concrete,
				Asbestos,
				WetAsphalt,
				MidnightBlue
			}

			/// <summary>
			/// Uses the same traversal as the other palette: one GetColorGradient call per enum
			/// member in value order. It yields 20 rows of 10 colors each, built anew on every
			/// call.
			/// </summary>
			public override List<List<Color>> GetColorsInternal()
			{
				var colors = new List<List<Color>>();
				
				foreach(FlatColorType flatColorType in Enum.GetValues(typeof(FlatColorType)))
				{
					colors.Add(GetColorGradient(flatColorType));
				}
				
				return colors;
			}

			/// <summary>
			/// Returns a new 10-element list for the family, with index 0 holding shade 1. For
			/// example, GetColorGradient(FlatColorType.Pumpkin)[5] is pumpkin6, (211, 84, 0). An
			/// undefined enum value is logged and yields null.
			/// </summary>
			public static List<Color> GetColorGradient(FlatColorType flatColorType)
			{
				switch(flatColorType)
				{
					// The cases are listed alphabetically while the enum is not. Each case returns
					// its own list, so the case order has no effect on the row order produced by
					// GetColorsInternal.
					case FlatColorType.Alizarin:
                        return new List<Color> {alizarin1, alizarin2, alizarin3, alizarin4, alizarin5, alizarin6, alizarin7, alizarin8, alizarin9, alizarin10};
					case FlatColorType.Amethyst:
                        return new List<Color> {amethyst1, amethyst2, amethyst3, amethyst4, amethyst5, amethyst6, amethyst7, amethyst8, amethyst9, amethyst10};
					case FlatColorType.Asbestos:
                        return new List<Color> {asbestos1, asbestos2, asbestos3, asbestos4, asbestos5, asbestos6, asbestos7, asbestos8, asbestos9, asbestos10};
					case FlatColorType.BelizeHole:
                        return new List<Color> {belizeHole1, belizeHole2, belizeHole3, belizeHole4, belizeHole5, belizeHole6, belizeHole7, belizeHole8, belizeHole9, belizeHole10};
					case FlatColorType.Carrot:
                        return new List<Color> {carrot1, carrot2, carrot3, carrot4, carrot5, carrot6, carrot7, carrot8, carrot9, carrot10};
					case FlatColorType.Clouds:
                        return new List<Color> {clouds1, clouds2, clouds3, clouds4, clouds5, clouds6, clouds7, clouds8, clouds9, clouds10};
					case FlatColorType.Concrete:
                        return new List<Color> {concrete1, concrete2, concrete3, concrete4, concrete5, concrete6, concrete7, concrete8, concrete9, concrete10};
					case FlatColorType.Emerald:
                        return new List<Color> {emerald1, emerald2, emerald3, emerald4, emerald5, emerald6, emerald7, emerald8, emerald9, emerald10};
					case FlatColorType.GreenSea:
                        return new List<Color> {greenSea1, greenSea2, greenSea3, greenSea4, greenSea5, greenSea6, greenSea7, greenSea8, greenSea9, greenSea10};
					case FlatColorType.MidnightBlue:
                        return new List<Color> {midnightBlue1, midnightBlue2, midnightBlue3, midnightBlue4, midnightBlue5, midnightBlue6, midnightBlue7, midnightBlue8, midnightBlue9, midnightBlue10};
					case FlatColorType.Nephritis:
                        return new List<Color> {nephritis1, nephritis2, nephritis3, nephritis4, nephritis5, nephritis6, nephritis7, nephritis8, nephritis9, nephritis10};
					case FlatColorType.Orange:
                        // Name lookup finds this class's own members first, so these are the
                        // Color32-based oranges declared below, not MaterialColorPalette's
                        // hex-parsed properties of the same names. Those would have to be written
                        // as MaterialColorPalette.orange1 and so on.
                        return new List<Color> {orange1, orange2, orange3, orange4, orange5, orange6, orange7, orange8, orange9, orange10};
					case FlatColorType.PeterRiver:
                        return new List<Color> {peterRiver1, peterRiver2, peterRiver3, peterRiver4, peterRiver5, peterRiver6, peterRiver7, peterRiver8, peterRiver9, peterRiver10};
					case FlatColorType.Pomegranate:
                        return new List<Color> {pomegranate1, pomegranate2, pomegranate3, pomegranate4, pomegranate5, pomegranate6, pomegranate7, pomegranate8, pomegranate9, pomegranate10};
					case FlatColorType.Pumpkin:
                        return new List<Color> {pumpkin1, pumpkin2, pumpkin3, pumpkin4, pumpkin5, pumpkin6, pumpkin7, pumpkin8, pumpkin9, pumpkin10};
					case FlatColorType.Silver:
                        return new List<Color> {silver1, silver2, silver3, silver4, silver5, silver6, silver7, silver8, silver9, silver10};
					case FlatColorType.Sunflower:
                        return new List<Color> {sunflower1, sunflower2, sunflower3, sunflower4, sunflower5, sunflower6, sunflower7, sunflower8, sunflower9, sunflower10};
					case FlatColorType.Turquoise:
                        return new List<Color> {turquoise1, turquoise2, turquoise3, turquoise4, turquoise5, turquoise6, turquoise7, turquoise8, turquoise9, turquoise10};
					case FlatColorType.WetAsphalt:
                        return new List<Color> {wetAsphalt1, wetAsphalt2, wetAsphalt3, wetAsphalt4, wetAsphalt5, wetAsphalt6, wetAsphalt7, wetAsphalt8, wetAsphalt9, wetAsphalt10};
					case FlatColorType.Wisteria:
                        return new List<Color> {wisteria1, wisteria2, wisteria3, wisteria4, wisteria5, wisteria6, wisteria7, wisteria8, wisteria9, wisteria10};
					// GetColorsInternal passes only defined members, so it never reaches this
					// branch. Only a cast integer such as (FlatColorType)20 lands here.
					default:					
						Debug.LogError($"Unknown flat color {flatColorType}");
						break;
				}
				
				// Reached only after the default branch has logged, because every defined case
				// returns directly.
				return null;
			}

			/// <summary>
			/// Each property builds a Color32 and converts it implicitly to Color by dividing each
			/// channel by 255. For example, pomegranate6 (192, 57, 43, 255) becomes about (0.753,
			/// 0.224, 0.169, 1). Every entry in this class uses alpha 255, so all the colors are
			/// opaque. The value is rebuilt on every read, but that is plain arithmetic on a
			/// struct.
			/// </summary>
			public static Color pomegranate1 => new Color32(249, 235, 234, 255);
			public static Color pomegranate2 => new Color32(242, 215, 213, 255);
			public static Color pomegranate3 => new Color32(230, 176, 170, 255);
			public static Color pomegranate4 => new Color32(217, 136, 128, 255);
			public static Color pomegranate5 => new Color32(205, 97, 85, 255);
			public static Color pomegranate6 => new Color32(192, 57, 43, 255);
			public static Color pomegranate7 => new Color32(169, 50, 38, 255);
			public static Color pomegranate8 => new Color32(146, 43, 33, 255);
			public static Color pomegranate9 => new Color32(123, 36, 28, 255);
			public static Color pomegranate10 => new Color32(100, 30, 22, 255);
			/// <summary>
			/// Families are declared in the same order as the enum, in runs of ten, numbered 1 to
			/// 10 from pale to dark. For example, alizarin1 is (253, 237, 236) and alizarin10 is
			/// (120, 40, 31).
			/// </summary>
			public static Color alizarin1 => new Color32(253, 237, 236, 255);
			public static Color alizarin2 => new Color32(250, 219, 216, 255);
			public static Color alizarin3 => new Color32(245, 183, 177, 255);
			public static Color alizarin4 => new Color32(241, 148, 138, 255);
			public static Color alizarin5 => new Color32(236, 112, 99, 255);
			public static Color alizarin6 => new Color32(231, 76, 60, 255);
			public static Color alizarin7 => new Color32(203, 67, 53, 255);
			public static Color alizarin8 => new Color32(176, 58, 46, 255);
			public static Color alizarin9 => new Color32(148, 49, 38, 255);
			public static Color alizarin10 => new Color32(120, 40, 31, 255);
			public static Color amethyst1 => new Color32(245, 238, 248, 255);
			public static Color amethyst2 => new Color32(235, 222, 240, 255);
			public static Color amethyst3 => new Color32(215, 189, 226, 255);
			public static Color amethyst4 => new Color32(195, 155, 211, 255);
			public static Color amethyst5 => new Color32(175, 122, 197, 255);
			public static Color amethyst6 => new Color32(155, 89, 182, 255);
			public static Color amethyst7 => new Color32(136, 78, 160, 255);
			public static Color amethyst8 => new Color32(118, 68, 138, 255);
			public static Color amethyst9 => new Color32(99, 57, 116, 255);
			public static Color amethyst10 => new Color32(81, 46, 95, 255);
			public static Color wisteria1 => new Color32(244, 236, 247, 255);
			public static Color wisteria2 => new Color32(232, 218, 239, 255);
			public static Color wisteria3 => new Color32(210, 180, 222, 255);
			public static Color wisteria4 => new Color32(187, 143, 206, 255);
			public static Color wisteria5 => new Color32(165, 105, 189, 255);
			public static Color wisteria6 => new Color32(142, 68, 173, 255);
			public static Color wisteria7 => new Color32(125, 60, 152, 255);
			public static Color wisteria8 => new Color32(108, 52, 131, 255);
			public static Color wisteria9 => new Color32(91, 44, 111, 255);
			public static Color wisteria10 => new Color32(74, 35, 90, 255);
			public static Color belizeHole1 => new Color32(234, 242, 248, 255);
			public static Color belizeHole2 => new Color32(212, 230, 241, 255);
			public static Color belizeHole3 => new Color32(169, 204, 227, 255);
			public static Color belizeHole4 => new Color32(127, 179, 213, 255);
			public static Color belizeHole5 => new Color32(84, 153, 199, 255);
			public static Color belizeHole6 => new Color32(41, 128, 185, 255);
			public static Color belizeHole7 => new Color32(36, 113, 163, 255);
			public static Color belizeHole8 => new Color32(31, 97, 141, 255);
			public static Color belizeHole9 => new Color32(26, 82, 118, 255);
			public static Color belizeHole10 => new Color32(21, 67, 96, 255);
			public static Color peterRiver1 => new Color32(235, 245, 251, 255);
			public static Color peterRiver2 => new Color32(214, 234, 248, 255);
			public static Color peterRiver3 => new Color32(174, 214, 241, 255);
			public static Color peterRiver4 => new Color32(133, 193, 233, 255);
			public static Color peterRiver5 => new Color32(93, 173, 226, 255);
			public static Color peterRiver6 => new Color32(52, 152, 219, 255);
			public static Color peterRiver7 => new Color32(46, 134, 193, 255);
			public static Color peterRiver8 => new Color32(40, 116, 166, 255);
			public static Color peterRiver9 => new Color32(33, 97, 140, 255);
			public static Color peterRiver10 => new Color32(27, 79, 114, 255);
			public static Color turquoise1 => new Color32(232, 248, 245, 255);
			public static Color turquoise2 => new Color32(209, 242, 235, 255);
			public static Color turquoise3 => new Color32(163, 228, 215, 255);
			public static Color turquoise4 => new Color32(118, 215, 196, 255);
			public static Color turquoise5 => new Color32(72, 201, 176, 255);
			public static Color turquoise6 => new Color32(26, 188, 156, 255);
			public static Color turquoise7 => new Color32(23, 165, 137, 255);
			public static Color turquoise8 => new Color32(20, 143, 119, 255);
			public static Color turquoise9 => new Color32(17, 120, 100, 255);
			public static Color turquoise10 => new Color32(14, 98, 81, 255);
			public static Color greenSea1 => new Color32(232, 246, 243, 255);
			public static Color greenSea2 => new Color32(208, 236, 231, 255);
			public static Color greenSea3 => new Color32(162, 217, 206, 255);
			public static Color greenSea4 => new Color32(115, 198, 182, 255);
			public static Color greenSea5 => new Color32(69, 179, 157, 255);
			public static Color greenSea6 => new Color32(22, 160, 133, 255);
			public static Color greenSea7 => new Color32(19, 141, 117, 255);
			public static Color greenSea8 => new Color32(17, 122, 101, 255);
			public static Color greenSea9 => new Color32(14, 102, 85, 255);
			public static Color greenSea10 => new Color32(11, 83, 69, 255);
			public static Color nephritis1 => new Color32(233, 247, 239, 255);
			public static Color nephritis2 => new Color32(212, 239, 223, 255);
			public static Color nephritis3 => new Color32(169, 223, 191, 255);
			public static Color nephritis4 => new Color32(125, 206, 160, 255);
			public static Color nephritis5 => new Color32(82, 190, 128, 255);
			public static Color nephritis6 => new Color32(39, 174, 96, 255);
			public static Color nephritis7 => new Color32(34, 153, 84, 255);
			public static Color nephritis8 => new Color32(30, 132, 73, 255);
			public static Color nephritis9 => new Color32(25, 111, 61, 255);
			public static Color nephritis10 => new Color32(20, 90, 50, 255);
			public static Color emerald1 => new Color32(234, 250, 241, 255);
			public static Color emerald2 => new Color32(213, 245, 227, 255);
			public static Color emerald3 => new Color32(171, 235, 198, 255);
			public static Color emerald4 => new Color32(130, 224, 170, 255);
			public static Color emerald5 => new Color32(88, 214, 141, 255);
			public static Color emerald6 => new Color32(46, 204, 113, 255);
			public static Color emerald7 => new Color32(40, 180, 99, 255);
			public static Color emerald8 => new Color32(35, 155, 86, 255);
			public static Color emerald9 => new Color32(29, 131, 72, 255);
			public static Color emerald10 => new Color32(24, 106, 59, 255);
			public static Color sunflower1 => new Color32(254, 249, 231, 255);
			public static Color sunflower2 => new Color32(252, 243, 207, 255);
			public static Color sunflower3 => new Color32(249, 231, 159, 255);
			public static Color sunflower4 => new Color32(247, 220, 111, 255);
			public static Color sunflower5 => new Color32(244, 208, 63, 255);
			public static Color sunflower6 => new Color32(241, 196, 15, 255);
			public static Color sunflower7 => new Color32(212, 172, 13, 255);
			public static Color sunflower8 => new Color32(183, 149, 11, 255);
			public static Color sunflower9 => new Color32(154, 125, 10, 255);
			public static Color sunflower10 => new Color32(125, 102, 8, 255);
			/// <summary>
			/// These oranges belong to FlatColorPalette. They can reuse the names of
			/// MaterialColorPalette's orange1 to orange10 only because the two sets live in
			/// different classes.
			/// </summary>
			public static Color orange1 => new Color32(254, 245, 231, 255);
			public static Color orange2 => new Color32(253, 235, 208, 255);
			public static Color orange3 => new Color32(250, 215, 160, 255);
			public static Color orange4 => new Color32(248, 196, 113, 255);
			public static Color orange5 => new Color32(245, 176, 65, 255);
			public static Color orange6 => new Color32(243, 156, 18, 255);
			public static Color orange7 => new Color32(214, 137, 16, 255);
			public static Color orange8 => new Color32(185, 119, 14, 255);
			public static Color orange9 => new Color32(156, 100, 12, 255);
			public static Color orange10 => new Color32(126, 81, 9, 255);
			public static Color carrot1 => new Color32(253, 242, 233, 255);
			public static Color carrot2 => new Color32(250, 229, 211, 255);
			public static Color carrot3 => new Color32(245, 203, 167, 255);
			public static Color carrot4 => new Color32(240, 178, 122, 255);
			public static Color carrot5 => new Color32(235, 152, 78, 255);
			public static Color carrot6 => new Color32(230, 126, 34, 255);
			public static Color carrot7 => new Color32(202, 111, 30, 255);
			public static Color carrot8 => new Color32(175, 96, 26, 255);
			public static Color carrot9 => new Color32(147, 81, 22, 255);
			public static Color carrot10 => new Color32(120, 66, 18, 255);
			public static Color pumpkin1 => new Color32(251, 238, 230, 255);
			public static Color pumpkin2 => new Color32(246, 221, 204, 255);
			public static Color pumpkin3 => new Color32(237, 187, 153, 255);
			public static Color pumpkin4 => new Color32(229, 152, 102, 255);
			public static Color pumpkin5 => new Color32(220, 118, 51, 255);
			public static Color pumpkin6 => new Color32(211, 84, 0, 255);
			public static Color pumpkin7 => new Color32(186, 74, 0, 255);
			public static Color pumpkin8 => new Color32(160, 64, 0, 255);
			public static Color pumpkin9 => new Color32(135, 54, 0, 255);
			public static Color pumpkin10 => new Color32(110, 44, 0, 255);
			/// <summary>
			/// The Clouds values stay very pale through shade 6, going from (253, 254, 254) to
			/// (236, 240, 241). They then drop to 208, 179, 151 and 123 in the red channel, so
			/// equal steps in index are not equal steps in lightness for this row.
			/// </summary>
			public static Color clouds1 => new Color32(253, 254, 254, 255);
			public static Color clouds2 => new Color32(251, 252, 252, 255);
			public static Color clouds3 => new Color32(247, 249, 249, 255);
			public static Color clouds4 => new Color32(244, 246, 247, 255);
			public static Color clouds5 => new Color32(240, 243, 244, 255);
			public static Color clouds6 => new Color32(236, 240, 241, 255);
			public static Color clouds7 => new Color32(208, 211, 212, 255);
			public static Color clouds8 => new Color32(179, 182, 183, 255);
			public static Color clouds9 => new Color32(151, 154, 154, 255);
			public static Color clouds10 => new Color32(123, 125, 125, 255);
			public static Color silver1 => new Color32(248, 249, 249, 255);
			public static Color silver2 => new Color32(242, 243, 244, 255);
			public static Color silver3 => new Color32(229, 231, 233, 255);
			public static Color silver4 => new Color32(215, 219, 221, 255);
			public static Color silver5 => new Color32(202, 207, 210, 255);
			public static Color silver6 => new Color32(189, 195, 199, 255);
			public static Color silver7 => new Color32(166, 172, 175, 255);
			public static Color silver8 => new Color32(144, 148, 151, 255);
			public static Color silver9 => new Color32(121, 125, 127, 255);
			public static Color silver10 => new Color32(98, 101, 103, 255);
			public static Color concrete1 => new Color32(244, 246, 246, 255);
			public static Color concrete2 => new Color32(234, 237, 237, 255);
			public static Color concrete3 => new Color32(213, 219, 219, 255);
			public static Color concrete4 => new Color32(191, 201, 202, 255);
			public static Color concrete5 => new Color32(170, 183, 184, 255);
			public static Color concrete6 => new Color32(149, 165, 166, 255);
			public static Color concrete7 => new Color32(131, 145, 146, 255);
			public static Color concrete8 => new Color32(113, 125, 126, 255);
			public static Color concrete9 => new Color32(95, 106, 106, 255);
			public static Color concrete10 => new Color32(77, 86, 86, 255);
			public static Color asbestos1 => new Color32(242, 244, 244, 255);
			public static Color asbestos2 => new Color32(229, 232, 232, 255);
			public static Color asbestos3 => new Color32(204, 209, 209, 255);
			public static Color asbestos4 => new Color32(178, 186, 187, 255);
			public static Color asbestos5 => new Color32(153, 163, 164, 255);
			public static Color asbestos6 => new Color32(127, 140, 141, 255);
			public static Color asbestos7 => new Color32(112, 123, 124, 255);
			public static Color asbestos8 => new Color32(97, 106, 107, 255);
			public static Color asbestos9 => new Color32(81, 90, 90, 255);
			public static Color asbestos10 => new Color32(66, 73, 73, 255);
			public static Color wetAsphalt1 => new Color32(235, 237, 239, 255);
			public static Color wetAsphalt2 => new Color32(214, 219, 223, 255);
			public static Color wetAsphalt3 => new Color32(174, 182, 191, 255);
			public static Color wetAsphalt4 => new Color32(133, 146, 158, 255);
			public static Color wetAsphalt5 => new Color32(93, 109, 126, 255);
			public static Color wetAsphalt6 => new Color32(52, 73, 94, 255);
			public static Color wetAsphalt7 => new Color32(46, 64, 83, 255);
			public static Color wetAsphalt8 => new Color32(40, 55, 71, 255);
			public static Color wetAsphalt9 => new Color32(33, 47, 60, 255);
			public static Color wetAsphalt10 => new Color32(27, 38, 49, 255);
			public static Color midnightBlue1 => new Color32(234, 236, 238, 255);
			public static Color midnightBlue2 => new Color32(213, 216, 220, 255);
			public static Color midnightBlue3 => new Color32(171, 178, 185, 255);
			public static Color midnightBlue4 => new Color32(128, 139, 150, 255);
			public static Color midnightBlue5 => new Color32(86, 101, 115, 255);
			public static Color midnightBlue6 => new Color32(44, 62, 80, 255);
			public static Color midnightBlue7 => new Color32(39, 55, 70, 255);
			public static Color midnightBlue8 => new Color32(33, 47, 61, 255);
			public static Color midnightBlue9 => new Color32(28, 40, 51, 255);
			/// <summary>
			/// midnightBlue10 is the last color of row 19, and so the last of the 200 colors that
			/// GetColorsInternal returns.
			/// </summary>
			public static Color midnightBlue10 => new Color32(23, 32, 42, 255);
		}

		#endregion
	}
}
