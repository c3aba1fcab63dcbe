using System.Collections.Generic;

namespace LanbeTix
{
	/// <summary>
	/// The message banks of the game, registered by name (a sheet name such as "common" or "day") from loaded
	/// message data (see MessageBank for the format); messages are looked up by bank and label.
	/// </summary>
	public class MessageManager
	{
		readonly Dictionary<string, MessageBank> m_banks = new Dictionary<string, MessageBank>();

		/// <summary>The shared manager (Singleton&lt;MessageManager&gt;.Instance).</summary>
		public static MessageManager Instance
		{
			get { return Singleton<MessageManager>.Instance; }
		}

		/// <summary>Reads the bytes as a bank and registers it under the name (replacing a bank of that name).</summary>
		public MessageBank RegisterBank(string name, byte[] bytes)
		{
			MessageBank bank = new MessageBank(bytes);
			m_banks[name] = bank;
			return bank;
		}

		/// <summary>Removes the bank of that name, if any.</summary>
		public void ReleaseBank(string name)
		{
			m_banks.Remove(name);
		}

		/// <summary>Whether a bank of that name is registered.</summary>
		public bool IsExistBank(string name)
		{
			return name != null && m_banks.ContainsKey(name);
		}

		/// <summary>The bank of that name (null when none is registered).</summary>
		public MessageBank GetBank(string name)
		{
			MessageBank bank;
			if (name != null && m_banks.TryGetValue(name, out bank))
			{
				return bank;
			}
			return null;
		}

		/// <summary>Text of the message (first column) in the bank; empty when the bank or label is missing.</summary>
		public string GetMessage(string bankName, string label)
		{
			MessageBank bank = GetBank(bankName);
			return bank != null ? bank.GetMessageByLabel(label) : string.Empty;
		}

		/// <summary>Whether the bank holds a message with the label.</summary>
		public bool IsExistMessage(string bankName, string label)
		{
			MessageBank bank = GetBank(bankName);
			return bank != null && bank.IsExist(label);
		}

		/// <summary>Whether the bank holds a message with the label that has a text in the column.</summary>
		public bool IsExistMessage(string bankName, string label, int column)
		{
			MessageBank bank = GetBank(bankName);
			return bank != null && bank.IsExist(label, column);
		}
	}
}
