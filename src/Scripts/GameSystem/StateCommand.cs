/*
 * Carries a command from a sender object; Option holds an extra string argument and is empty when
 * the two-argument constructor is used. All three properties stay settable after construction.
 */
using UnityEngine;

namespace GameSystem
{
	internal class StateCommand
	{
		public StateCommand(GameObject i_sender, EStateCommand i_command)
		{
			Sender = i_sender;
			Command = i_command;
			Option = string.Empty;
		}
		public StateCommand(GameObject i_sender, EStateCommand i_command, string i_option)
		{
			Sender = i_sender;
			Command = i_command;
			Option = i_option;
		}

		public GameObject Sender
		{
			get;
			set;
		}
		public EStateCommand Command
		{
			get;
			set;
		}
		public string Option
		{
			get;
			set;
		}
	}
}
