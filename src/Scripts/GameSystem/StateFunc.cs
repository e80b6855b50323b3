/*
 * Pairs a sender object with a name, both fixed at construction.
 */
using UnityEngine;

namespace GameSystem
{
	internal class StateFunc
	{
		public StateFunc(GameObject i_sender, string i_name)
		{
			Sender = i_sender;
			Name = i_name;
		}

		public GameObject Sender { get; private set; }
		public string Name { get; private set; }
	}
}
