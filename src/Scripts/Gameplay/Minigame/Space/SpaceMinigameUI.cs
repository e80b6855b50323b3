/*
 * Shows the space minigame HUD: the score label, the fuel and bomb sliders, the bomb button, the
 * input-direction indicator and a minimap. The widgets themselves hold score, fuel and bomb
 * energy, and the owning manager reads them back. Each frame the map asks the manager for its
 * objects through m_getObjListFunc, resizes a pool of point sprites to match, and places and
 * colours one point per object. OnBomb stops charging, spawns the effect, starts a five-second
 * timer and raises m_onStartBomb; when the timer runs over, charging is re-enabled and
 * m_onFinishBomb is raised.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GameSystem;
using Sound;
using Vallara;


namespace Gameplay.Minigame.Space
{
public class SpaceMinigameUI : MinigameUIBase
{
	/// <summary>
	/// The default returns null, which makes UpdateMap skip drawing until a real provider is
	/// subscribed.
	/// </summary>
	public event Func<SpacePhysicalObject[]>	m_getObjListFunc = delegate
	{ 
		return null;
	};

	public event Action							m_onStartBomb = delegate
	{
	};

	public event Action							m_onFinishBomb = delegate
	{
	};


	/// <summary>
	/// Seconds the bomb effect lasts before m_onFinishBomb is raised.
	/// </summary>
	const float		BOMB_EFFECT_TIME	= 5f;


	/// <summary>
	/// Scale given to the map button when the map is closed; when open, the scale is one.
	/// </summary>
	[SerializeField]
	Vector3		m_closeMapSize		= Vector3.one;

	[SerializeField]
	float		m_switchMapTime		= 0.5f;


	[Header("Score")]
	[SerializeField]
	UILabel		m_scoreLabel		= null;


	[Header("Fuel")]
	[SerializeField]
	UISlider	m_fuelSlider		= null;


	[Header("Map")]
	[SerializeField]
	GameObject	m_locateOfMapPoint	= null;

	[SerializeField]
	UISprite	m_mapPointPrefab	= null;

	[SerializeField]
	UIButton	m_mapButton			= null;

	[SerializeField]
	UISprite	m_mapSprite			= null;


	[Header("Bomb")]
	[SerializeField]
	UIButton	m_bombButton		= null;

	[SerializeField]
	UISlider	m_bombSlider		= null;

	[SerializeField]
	TweenScale	m_bombButtonAnimation= null;

	[SerializeField]
	Effect.ParticleController m_bombEffectPrefab = null;


	[SerializeField, Header("Input")]
	GameObject	m_dirParentObject	= null;

	/// <summary>
	/// One sprite per direction, indexed by the enum's integer value.
	/// </summary>
	[SerializeField, EnumListLabel(typeof(EObjectDirection))]
	UISprite[]	m_dirSprites		= new UISprite[ Enum.GetValues( typeof( EObjectDirection ) ).Length ];


	[SerializeField]
	Color		m_enableInputColor	= new Color();

	[SerializeField]
	Color		m_disableInputColor	= new Color();


	/// <summary>
	/// While false, bomb-energy writes are ignored and the bomb button stays off.
	/// </summary>
	bool		m_enableChargeBomb	= true;

	Vector2		m_fieldSize			= Vector2.zero;
	
	List<UISprite>	m_mapPointList		= new List<UISprite>();

	bool			m_openMap			= true;

	Timer			m_bombEffectTimer	= new Timer( BOMB_EFFECT_TIME );

	public int Score
	{
		set
		{
			VallaraDebug.NullAssert( m_scoreLabel );
			m_scoreLabel.text = value.ToString();
		}
		// Reads the value back by parsing the label text.
		get{	return int.Parse( m_scoreLabel.text );	}
	}

	public float Fuel
	{
		set
		{
			VallaraDebug.NullAssert( m_fuelSlider );
			m_fuelSlider.value = Mathf.Clamp01( value );
		}
		get
		{
			VallaraDebug.NullAssert( m_fuelSlider );
			return m_fuelSlider.value;
		}
	}

	/// <summary>
	/// Writes are dropped during a bomb effect. The button and its pulse animation are on only at
	/// full energy (1); when the button turns off, the animation is reset to its start value.
	/// </summary>
	public float BombEnergy
	{
		set
		{
			if( !EnableChargeBomb )	return;

			VallaraDebug.NullAssert( m_bombSlider );
			m_bombSlider.value = Mathf.Clamp01( value );

			VallaraDebug.NullAssert( m_bombButton );
			VallaraDebug.NullAssert( m_bombButton.collider );

			bool	shouldEnable	= ( BombEnergy >= 1 );

			m_bombButton.isEnabled		= shouldEnable;
			if( m_bombButtonAnimation.enabled && !shouldEnable )
			{
				m_bombButtonAnimation.value	= m_bombButtonAnimation.from;
			}
			m_bombButtonAnimation.enabled	= shouldEnable;
		}
		get
		{
			VallaraDebug.NullAssert( m_bombSlider );
			return m_bombSlider.value;
		}
	}


	public bool ActiveInput
	{
		set{	m_dirParentObject.SetActive( value );	}
		get{	return m_dirParentObject.activeInHierarchy;	}
	}

	public Vector3 InputPosition
	{
		set{	m_dirParentObject.transform.localPosition = value;	}
		get{	return m_dirParentObject.transform.localPosition;	}
	}

	/// <summary>
	/// Bit i of the flags belongs to direction value i; for example, flags 0b101 colour directions
	/// 0 and 2 as enabled and all others as disabled.
	/// </summary>
	public EObjectDirectionFlags	InputDirectionFlags
	{
		set
		{
			foreach( EObjectDirection dirType in Enum.GetValues( typeof( EObjectDirection ) ) )
			{
				int index = (int)dirType;
				EObjectDirectionFlags dir = (EObjectDirectionFlags)( 1 << index );
				Color c = value.HasFlag( dir ) ? m_enableInputColor : m_disableInputColor;
				m_dirSprites[ index ].color = c;
			}
		}
	}

	bool	EnableChargeBomb
	{
		set
		{
			m_enableChargeBomb = value;

			if( !value )
			{
				m_bombButton.isEnabled		= false;
				if( m_bombButtonAnimation.enabled )
				{
					m_bombButtonAnimation.value	= m_bombButtonAnimation.from;
				}
				m_bombButtonAnimation.enabled	= false;
			}
		}
		get{	return m_enableChargeBomb;	}
	}

	public Vector2	FieldSize
	{
		set{	m_fieldSize = value;	}
		get{	return m_fieldSize;	}
	}


	public Vector2 MapSize
	{
		get{	return new Vector2( m_mapSprite.width, m_mapSprite.height );	}
	}

	/// <summary>
	/// The bomb timer stays inactive until OnBomb starts it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		VallaraDebug.NullAssert( m_scoreLabel,				"Not found m_scoreLabel" );
		VallaraDebug.NullAssert( m_fuelSlider,				"Not found m_fuelSlider" );
		VallaraDebug.NullAssert( m_locateOfMapPoint,		"Not found m_locateOfMapPoint" );
		VallaraDebug.NullAssert( m_mapPointPrefab,			"Not found m_mapPointPrefab" );
		VallaraDebug.NullAssert( m_mapButton,				"Not found m_mapButton" );
		VallaraDebug.NullAssert( m_mapSprite,				"Not found m_mapSprite" );
		VallaraDebug.NullAssert( m_bombButton,				"Not found m_bombButton" );
		VallaraDebug.NullAssert( m_bombSlider,				"Not found m_bombSlider" );
		VallaraDebug.NullAssert( m_bombButtonAnimation,		"Not found m_bombButtonAnimation" );

		m_bombEffectTimer.Active = false;
		m_bombEffectTimer.OnOver += OnFinishedBombEffect;

		m_bombButtonAnimation.enabled = false;
	}

	protected override void Start() {
		base.Start();
	}

	protected override void Update() {
		base.Update();

		UpdateMap();

		m_bombEffectTimer.Update();
	}


	/// <summary>
	/// Toggles the map and tweens the map button's scale to its open or closed size over
	/// m_switchMapTime.
	/// </summary>
	public void OnSwitchMap()
	{
		m_openMap = !m_openMap;

		Vector3 size = m_openMap ? Vector3.one : m_closeMapSize;

		TweenScale.Begin( m_mapButton.gameObject, m_switchMapTime, size );
	}

	/// <summary>
	/// Ignored while an effect is already running. The effect is drawn one camera depth below the
	/// UI field's camera.
	/// </summary>
	public void OnBomb()
	{
		if( !EnableChargeBomb )	return;
		

		EnableChargeBomb = false;

		Effect.ParticleController effect = Instantiate( m_bombEffectPrefab ) as Effect.ParticleController;
		effect.CameraDepth = RootFieldManagerGeneric<UIFieldManager>.FindFieldFromChildObject( gameObject ).CameraDepth - 1;

		GameUtility.AttachParentGameObject( effect.gameObject, gameObject );

		SoundManger.Instance.PlayOnceSE( Sound.ESEType.Meteor );

		m_bombEffectTimer.Reset();
		m_bombEffectTimer.Active = true;
		m_onStartBomb();
	}



	/// <summary>
	/// Keeps one point per object, in list order, so the manager's player point is the last one.
	/// Points are recoloured every frame by object type, with red for any other type.
	/// </summary>
	void UpdateMap()
	{
		VallaraDebug.NullAssert( m_locateOfMapPoint );

		SpacePhysicalObject[] objList = m_getObjListFunc();

		if( objList == null ) return;

		int objCount = objList.Length;
		int pointCount = m_mapPointList.Count;

		// 足りない点生成
		if( pointCount < objCount )
		{
			AddMapPoint( objCount - pointCount );
		}
		// 多い時削除
		else if( pointCount > objCount )
		{
			RemoveMapPoint( pointCount - objCount );
		}

		// 座標更新
		for( int index = 0; index < objCount; ++index )
		{
			SpacePhysicalObject obj = objList[ index ];

			Vector3	objPos		= ConvertFieldPositionToMapPosition( obj.Position );

			UISprite	mapPoint	= m_mapPointList[ index ];
			Transform mapTrans		= mapPoint.transform;
			mapTrans.localPosition	= objPos;

			Color col = Color.red;
			switch ( obj.ObjType )
			{
			case EObjectType.Enemy: col = Color.red; break;
			case EObjectType.Player: col = Color.green; break;
			case EObjectType.FuelItem: col = Color.yellow; break;
			case EObjectType.ScoreItem: col = Color.blue; break;
			}
			mapPoint.color = col;
		}
    }

	void AddMapPoint( int i_addCount )
	{
		VallaraDebug.NullAssert( m_mapPointPrefab, "Not found m_mapPointPrefab!" );
		VallaraDebug.NullAssert( m_locateOfMapPoint );

		for( int index = 0; index < i_addCount; ++index )
		{
			UISprite addPoint = Instantiate( m_mapPointPrefab ) as UISprite;
			GameUtility.AttachParentGameObject( addPoint.gameObject, m_locateOfMapPoint );

			m_mapPointList.Add( addPoint );
		}
	}

	/// <summary>
	/// Removes points from the front of the pool; the loop in UpdateMap then repositions the
	/// remaining ones.
	/// </summary>
	void RemoveMapPoint( int i_removeCount )
	{
		if( i_removeCount <= 0 )	return;

		for( int index = 0; index < i_removeCount; ++index )
		{
			UISprite removePoint = m_mapPointList[ index ];
			Destroy( removePoint.gameObject );
		}
		m_mapPointList.RemoveRange( 0, i_removeCount );
	}

	/// <summary>
	/// Scales field coordinates to map coordinates; for example, x = 768 in a 1536-wide field on a
	/// 192-wide map gives 96.
	/// </summary>
	Vector3 ConvertFieldPositionToMapPosition( Vector3 i_fieldPos )
	{
		Vector3 vec = Vector3.zero;
		vec.x = i_fieldPos.x / FieldSize.x * MapSize.x;
		vec.y = i_fieldPos.y / FieldSize.y * MapSize.y;

		return vec;
	}


	/// <summary>
	/// Charging is turned back on before the event, so the manager's reset of bomb energy to zero
	/// reaches the slider.
	/// </summary>
	void OnFinishedBombEffect()
	{
		EnableChargeBomb = true;

		m_bombEffectTimer.Active = false;
		m_onFinishBomb();
	}
}
}
