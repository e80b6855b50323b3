/*
 * Carries a named parameter from a sender object, with its value held untyped as object and fixed
 * at construction.
 */
using UnityEngine;

namespace GameSystem
{
	internal class StateParameter
	{
		public StateParameter(GameObject i_sender, string i_name, object i_param)
		{
			Sender = i_sender;
			Name = i_name;
			Param = i_param;
		}

		public GameObject Sender { get; private set; }
		public string Name { get; private set; }
		public object Param { get; private set; }
	}
}
