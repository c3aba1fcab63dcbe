/*
 * Two admin cheat requests, each storing its command name and using the target login ID as the
 * option.
 */
namespace LandeLor.Net
{
	public class NetAdmincmdCheatInitUser : NetAdmincmdCheat
	{
		public NetAdmincmdCheatInitUser(string loginId)
		{
			this.reqCommand = "init-user";
			this.reqOption = loginId;
		}

		/// <summary>
		/// With no argument, both requests target the login ID held by the shared user-data
		/// instance.
		/// </summary>
		public NetAdmincmdCheatInitUser() : this(Game.Common.UserData.Instance.loginID) { }
	}

	public class NetAdmincmdCheatDeleteUser : NetAdmincmdCheat
	{
		public NetAdmincmdCheatDeleteUser(string loginId)
		{
			this.reqCommand = "delete-user";
			this.reqOption = loginId;
		}

		public NetAdmincmdCheatDeleteUser() : this(Game.Common.UserData.Instance.loginID) { }
	}
}
