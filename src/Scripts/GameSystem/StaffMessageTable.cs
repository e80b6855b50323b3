/*
 * Loads staff dialogue lines from a text asset and serves them grouped by ID. Each line is split
 * into ID, action and text, lines with fewer than three fields are skipped, and spaces in the text
 * become line breaks. Messages for the same ID are appended in file order, and both getters return
 * them as new arrays in that order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameSystem
{
	/// <summary>
	/// Tutorial message singleton class.
	/// </summary>
	public class StaffMessageTable : Vallara.Singleton<StaffMessageTable>
	{

		#region define

		/// <summary>
		/// ID keys that can be passed to GetMessageList and GetMessageActionList to match the ID
		/// column of the asset.
		/// </summary>
		public const string GOFARM_ID = "GoFarm";
		public const string COMEFARM_ID = "ComeFarm";
		public const string PLANTEDSEED_ID = "PlantedSeed";
		public const string CROPED_ID = "Croped";
		public const string RETURNFIELD_ID = "ReturnField";
		public const string CLICKEDSEARCH_ID = "ClickedSearch";
		public const string TUTORIALHAMTEXT_ID = "TutorialHamText";
		public const string COMPLETEDHAMTEXT_ID = "CompletedHamText";

		/// <summary>
		/// Column positions within one comma-separated line.
		/// </summary>
		enum EFormat
		{
			ID,
			Action,
			Text,
		}

		#endregion

		/// <summary>
		/// Messages per ID, in the order their lines appear in the asset.
		/// </summary>
		Dictionary<string, List<StaffMessageInformation>> m_messageList = new Dictionary<string, List<StaffMessageInformation>>();

		/// <summary>
		/// Initializes a new instance of staffMessageTable
		/// </summary>
		StaffMessageTable()
		{
		}

		/// <summary>
		/// Loads the asset file.
		/// </summary>
		/// <returns>The asset file.</returns>
		/// <param name="i_asset">asset.</param>
		public void LoadAssetFile( TextAsset i_asset )
		{
			Vallara.VallaraDebug.NullAssert( i_asset, "Not set i_asset!" );
			Vallara.VallaraDebug.Assert( string.IsNullOrEmpty( i_asset.text ) == false, "Invalid i_asset!" );
			
			string[] line_list = i_asset.text.Split( new char[] {'\n'} );
			foreach( string line in line_list )
			{
				string[] param_list = line.Split( new char[] {','} );
				// Lines with fewer than three fields, such as blank lines, are skipped. Because
				// the split is on every comma, a comma in the text cuts it off and only the part
				// before it is kept.
				if( param_list.Length < System.Enum.GetValues( typeof( EFormat ) ).Length )
				{
					continue;
				}

				string id = param_list[ (int)EFormat.ID ];
				string action = param_list[ (int)EFormat.Action ];
				string text = param_list[ (int)EFormat.Text ];

				// Both ASCII and full-width spaces mark line breaks in the stored message text.
				text = text.Replace( " ", "\n" );
				text = text.Replace( "　", "\n" );

				// A repeated ID appends to the existing list, so one ID can hold a sequence of
				// messages.
				if (!m_messageList.ContainsKey(id))
				{
					m_messageList.Add(id, new List<StaffMessageInformation>());
				}

				m_messageList[id].Add(new StaffMessageInformation(text, action));
			}
		}

		/// <summary>
		/// Gets the message list.
		/// </summary>
		/// <returns>The message list.</returns>
		public string[] GetMessageList( string i_id )
		{
			Vallara.VallaraDebug.Assert( m_messageList.ContainsKey( i_id ), "Not found tutorialMessage! id=" + i_id );
		
			List<string> messageList = new List<string>();
			// Returns only the text of each message, in stored order.
			m_messageList[i_id].ForEach(info => {
				messageList.Add(info.Message);
			});
			return messageList.ToArray();
		}

		public StaffMessageInformation[] GetMessageActionList(string i_id)
		{
			Vallara.VallaraDebug.Assert(m_messageList.ContainsKey(i_id), "Not found tutorialMessage! id=" + i_id);

			List<StaffMessageInformation> messageList = new List<StaffMessageInformation>();
			// Returns a new array holding the same StaffMessageInformation objects, so reordering
			// the array does not change the table.
			m_messageList[i_id].ForEach(info =>
			{
				messageList.Add(info);
			});
			return messageList.ToArray();
		}
	}

	public class StaffMessageInformation
	{
		public StaffMessageInformation(string i_message, string i_action)
		{
			Message = i_message;
			ActionInfo = i_action;
		}
		


		public string Message { get; private set; }
		public string ActionInfo { get; private set; }
	}

}
