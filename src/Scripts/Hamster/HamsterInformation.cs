//-----------------------------------------------------------------------------
// Description   : ゲームで使用するHamsterの座標、角度、画像の情報
//-----------------------------------------------------------------------------


using UnityEngine;
using Vallara;

namespace Hamster
{
	/// <summary>
	/// ハムスターのデータを保管する
	/// </summary>
	internal class HamsterInformation
	{
		#region Const Member Variables.

		/// <summary> リソースのフォルダ </summary>
		private const string RESOURCE_FOLDER = "Atlas/Hamster/";

		/// <summary> デフォルトのスプライト </summary>
		private const string DEFAULT_SPRITE = "hamFront_00";

		#endregion	// Const Member Variables.


		#region Public Property.

		/// <summary>
		/// All five values are set only by the constructor and stay fixed afterward.
		/// </summary>
		public int		ID				{ get; private set; }
		public string	Name			{ get; private set; }
		public string	Atlas			{ get; private set; }
		/// <summary>
		/// A weight among the non-default entries for HamsterTable.GetRandomName. The default
		/// entry's own value is not used there.
		/// </summary>
		public float	Odds			{ get; private set; }
		public bool		DefaultFlag		{ get; private set; }

		/// <summary> 
		/// アトラスのリソースへのフルパスを取得する
		/// 例 : "Atlas/Hamster/HamsterAtlas"
		/// </summary>
		public string ResourcePath
		{
			// An Atlas of "apricotAtlas", for example, gives "Atlas/Hamster/apricotAtlas".
			get { return RESOURCE_FOLDER + Atlas; }
		}

		#endregion	// Public Property.


		#region Public Method.

		/// <summary>
		/// HamsterInformation を生成する
		/// </summary>
		/// <param name="i_id"></param>
		/// <param name="i_name"></param>
		/// <param name="i_atlas"></param>
		/// <param name="i_odds"></param>
		/// <param name="i_defaultFlag"></param>
		public HamsterInformation(int i_id, string i_name, string i_atlas, float i_odds, bool i_defaultFlag)
		{
			ID = i_id;
			Name = i_name;
			Atlas = i_atlas;
			Odds = i_odds;
			DefaultFlag = i_defaultFlag;
		}
		
		/// <summary>
		/// 使用するハムスターのスプライトを変更する
		/// </summary>
		/// <param name="o_sprite"></param>
		public void ChangeAtlas(UISprite o_sprite)
		{
			VallaraDebug.NullAssert(o_sprite,
				"Not set i_sprite!");

			// The as cast yields null if the cached resource is not a GameObject, which the
			// assertion below reports.
			GameObject atlasObject = Singleton< GameSystem.ResourceCache >.Instance.LoadResource(ResourcePath) as GameObject;

			VallaraDebug.NullAssert(atlasObject,
				"Not found atlas! path=" + ResourcePath);

			// The UIAtlas component is taken from the loaded atlas prefab.
			o_sprite.atlas = atlasObject.GetComponent< UIAtlas >();
		}
		
		/// <summary>
		/// 使用するハムスターのスプライトを初期画像に変更する
		/// </summary>
		/// <param name="o_sprite"></param>
		public void ChangeDefaultSprite(UISprite o_sprite)
		{
			// The atlas must be changed first so that the sprite name below is looked up in the
			// new atlas. MakePixelPerfect then resizes the sprite to that image's pixel size.
			ChangeAtlas(o_sprite);

			o_sprite.spriteName = DEFAULT_SPRITE;

			o_sprite.MakePixelPerfect();
		}

		#endregion	// Public Method.
	}
}
