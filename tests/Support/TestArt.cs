using System.Collections.Generic;
using System.Text;

namespace LandeLor.Tests
{
	/// <summary>
	/// Files that a test makes by hand: event scripts (for the file server to serve in an event bundle) and message
	/// sheets in Resources.
	/// </summary>
	public static class TestArt
	{
		/// <summary>An event script: each action name and parameter as an int16 byte length and UTF-16 text.</summary>
		public static byte[] Script(params string[] actionParameter)
		{
			List<byte> bytes = new List<byte>();
			foreach (string s in actionParameter)
			{
				byte[] b = Encoding.Unicode.GetBytes(s);
				// The length is the UTF-16 byte count, written low byte first: "ab" is 4 bytes, so
				// 04 00 comes before them.
				bytes.Add((byte)b.Length);
				bytes.Add((byte)(b.Length >> 8));
				bytes.AddRange(b);
			}
			return bytes.ToArray();
		}

		/// <summary>Writes a message sheet (label TAB text per line) where MessageLoader reads it from Resources.</summary>
		public static void WriteMessageSheet(GameTest test, string sheet, params string[] lines)
		{
			// For example, "system" is written as Message/message_system_jp_00000000.txt.
			test.WriteResourceText("Message/message_" + sheet + "_jp_00000000", ".txt", string.Join("\n", lines));
		}
	}
}
