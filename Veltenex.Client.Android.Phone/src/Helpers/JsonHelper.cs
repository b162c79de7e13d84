/*
 * Reformats JSON text character by character for the protocol debug screen, without parsing it.
 * Both methods track whether the scan is inside a string literal. They copy literal characters and
 * escape pairs unchanged, so quotes, commas and braces inside strings are not treated as
 * structure.
 */
namespace Veltenex.Client.Common.Helpers
{
	using System.Text;

	using Veltenex.Client.Common.Extensions.System.Text;

	/// <summary>
	/// Formats JSON text for the protocol debug screen.
	/// </summary>
	public static class JsonHelper
	{
		private const string Indent = "\t";

		/// <summary>
		/// Puts each member and array item of compact JSON on its own line, indented by tabs.
		/// </summary>
		public static string FormatJson(string json)
		{
			var result = new StringBuilder();
			// Nesting depth: raised by each opener, lowered by each closer, and used as the tab
			// count after every line break.
			var level = 0;
			var inString = false;

			for (var i = 0; i < json.Length; i++)
			{
				var c = json[i];

				if (inString)
				{
					result.Append(c);
					// A backslash copies the next character along with it, so an escaped quote
					// does not end the literal.
					if (c == '\\' && i + 1 < json.Length)
					{
						result.Append(json[++i]);
					}
					else if (c == '"')
					{
						inString = false;
					}
					continue;
				}

				switch (c)
				{
					case '"':
						inString = true;
						result.Append(c);
						break;
					case '{':
					case '[':
						result.Append(c).Append('\n');
						result.AppendSeveralTimes(Indent, ++level);
						break;
					case '}':
					case ']':
						result.Append('\n');
						result.AppendSeveralTimes(Indent, --level);
						result.Append(c);
						break;
					case ',':
						result.Append(c).Append('\n');
						result.AppendSeveralTimes(Indent, level);
						break;
					case ':':
						result.Append(": ");
						break;
					default:
						// Whitespace outside strings is dropped, so input that is already indented
						// is re-indented the same way as compact input.
						if (!char.IsWhiteSpace(c))
						{
							result.Append(c);
						}
						break;
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Removes the white space outside string literals.
		/// </summary>
		public static string ShrinkJson(string json)
		{
			var result = new StringBuilder();
			var inString = false;

			for (var i = 0; i < json.Length; i++)
			{
				var c = json[i];

				if (inString)
				{
					result.Append(c);
					if (c == '\\' && i + 1 < json.Length)
					{
						result.Append(json[++i]);
					}
					else if (c == '"')
					{
						inString = false;
					}
				}
				else if (!char.IsWhiteSpace(c))
				{
					inString = c == '"';
					result.Append(c);
				}
			}

			return result.ToString();
		}
	}
}
