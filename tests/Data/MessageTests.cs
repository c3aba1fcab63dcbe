/*
 * Tests message loading. MessageLoader fetches sheets into banks held by MessageManager, and banks
 * parse lines of a label, a tab and texts. SystemTextManager separately reads a versioned CSV. The
 * loader tests release a bank before requesting its sheet, so no earlier bank answers, then wait
 * until IsLoading is false. One test serves its own sheet from the FileServer; the others read the
 * sheets that ship with the game and check the texts the game code formats.
 */
using System.Text;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using LandeLor.Start;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Data
{
	/// <summary>Message banks (MessageLoader, MessageManager) and the system text CSV (SystemTextManager).</summary>
	public class MessageTests : GameTest
	{
		[Fact]
		public void CommonSheetFromItsBundleServesTheGamesTexts()
		{
			using (FileServer files = new FileServer())
			{
				// level_number holds a {0} format, and GetLevelText(12) fills it to give "Lv.12".
				byte[] sheet = Encoding.UTF8.GetBytes("level_number\tLv.{0}\nok\tOK\n");
				files.Put("message/message_common_jp_00000000", FileServer.Bundle(("message_common_jp_00000000.bytes", sheet)));
				GameWorld.Start();
				Singleton<MessageManager>.Instance.ReleaseBank("common");
				MessageLoader.Instance.Request(MessageLoader.eSheet.common);
				RunUntil(() => !MessageLoader.Instance.IsLoading, 30f, "the common sheet");

				Assert.Equal("Lv.12", DyUtility.GetLevelText(12));
			}
		}

		/// <summary>The shipped sheets give the popups, the item names, the girls' names and the cut scenes their texts, in the forms the code formats.</summary>
		[Fact]
		public void ShippedSheetsHoldTheTextsThePopupsRead()
		{
			using (FileServer files = new FileServer())
			{
				GameWorld.Start();
				// The sheets are requested one at a time, and each load is waited out before the
				// next request.
				foreach (MessageLoader.eSheet sheet in new[] { MessageLoader.eSheet.common, MessageLoader.eSheet.day, MessageLoader.eSheet.item, MessageLoader.eSheet.cut_scene })
				{
					Singleton<MessageManager>.Instance.ReleaseBank(sheet.ToString());
					MessageLoader.Instance.Request(sheet);
					RunUntil(() => !MessageLoader.Instance.IsLoading, 30f, sheet.ToString());
				}

				// These texts come from the shipped sheets, not from the FileServer, which has
				// nothing put on it.
				Assert.Equal("Network error", Singleton<MessageManager>.Instance.GetMessage("common", "net_error_title"));
				Assert.Equal("Mail address", Singleton<MessageManager>.Instance.GetMessage("day", "ENTRY_INPUT_MAIL_ADDRESS_TITLE"));
				Assert.Equal("Lv.12", DyUtility.GetLevelText(12));
				Assert.Equal("Crystal 1 x2", DyUtility.GetItemNameQuantity(4100001, 2));
				Assert.Equal("Aoyama Yui", Database.Instance.chara.GetFullName(1));
				Assert.Equal("Opening", Singleton<MessageManager>.Instance.GetMessage("cut_scene", "scene_name_65000100"));
				Assert.Contains("Pilch", string.Format(Singleton<MessageManager>.Instance.GetMessage("common", "recover_item_single_before"), "Pilch", "Akari"));
			}
		}

		/// <summary>Two screens asking for their sheets in the same frame each get their own bank.</summary>
		[Fact]
		public void SheetsRequestedTogetherKeepTheirOwnNames()
		{
			using (FileServer files = new FileServer())
			{
				GameWorld.Start();
				Singleton<MessageManager>.Instance.ReleaseBank("day");
				Singleton<MessageManager>.Instance.ReleaseBank("item");
				// Both requests are made in the same frame.
				MessageLoader.Instance.Request(MessageLoader.eSheet.day);
				MessageLoader.Instance.Request(MessageLoader.eSheet.item);
				// The wait needs the item bank itself as well as an idle loader, because the
				// loader being idle alone could be seen after only the day sheet.
				RunUntil(() => Singleton<MessageManager>.Instance.IsExistBank("item") && !MessageLoader.Instance.IsLoading, 30f, "the item sheet");

				Assert.Equal("Mail address", Singleton<MessageManager>.Instance.GetMessage("day", "ENTRY_INPUT_MAIL_ADDRESS_TITLE"));
				Assert.Equal("A MC.", Singleton<MessageManager>.Instance.GetMessage("item", "item_desc_1000000"));
			}
		}

		[Theory]
		[InlineData("title", 0, "LandeLor")]
		[InlineData("two_lines", 0, "one\ntwo\\three\tfour")]
		[InlineData("columns", 1, "second")]
		[InlineData("columns", 2, "")]
		[InlineData("again", 0, "replaced")]
		[InlineData("# comment", 0, "")]
		[InlineData("missing", 0, "")]
		public void SheetLinesAreLabelTabTexts(string label, int column, string text)
		{
			// The sheet has a leading BOM, CRLF endings, a "#" line, a blank line, the escapes \n,
			// \\ and \t, extra columns and a repeated label. From the cases: escapes become a
			// newline, a backslash and a tab. Column 2 past the row's end gives "". The later
			// "again" row replaces the first. The "#" line and unknown labels give "".
			string sheet = "\uFEFFtitle\tLandeLor\r\n# comment\tnot a message\r\n\r\ntwo_lines\tone\\ntwo\\\\three\\tfour\n"
				+ "columns\tfirst\tsecond\nagain\tfirst\nagain\treplaced\n";
			// RegisterBank parses the bytes and hands back the bank, with no loader involved.
			MessageBank bank = Singleton<MessageManager>.Instance.RegisterBank("test", Encoding.UTF8.GetBytes(sheet));

			Assert.Equal(text, bank.GetMessageByLabel(label, column));
		}

		[Fact]
		public void SystemTextIsReadFromTheVersionedCsv()
		{
			using (FileServer files = new FileServer())
			{
				// Version 3 maps to system_text_00000003. Quoted fields keep their commas, and ""
				// inside quotes becomes ". A row with three fields gives an empty value for its
				// key.
				files.Put("system/text/system_text_00000003", Encoding.UTF8.GetBytes(
					"greeting,\"Hello, teacher\"\nthree,a,b\nquote,\"say \"\"hi\"\"\"\n"));
				// The manager is created on a GameObject before Load is called on its instance.
				SystemTextManager.Create(new GameObject("System"));
				SystemTextManager.Instance.Load(3);
				RunUntil(() => !SystemTextManager.Instance.isLoading, 30f, "the system text");

				Assert.Equal("Hello, teacher", SystemTextManager.Instance.GetValue("greeting"));
				Assert.Equal("say \"hi\"", SystemTextManager.Instance.GetValue("quote"));
				Assert.Equal(string.Empty, SystemTextManager.Instance.GetValue("three"));
			}
		}
	}
}
