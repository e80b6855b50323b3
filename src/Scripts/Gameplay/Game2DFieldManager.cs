/*
 * Root field manager for the minigame 2D field. Its lifecycle overrides only forward to the base
 * class, and CreateField builds a field from FIELD_RESOURCE through CreateFieldGeneric.
 */
using UnityEngine;

namespace Gameplay
{
public class Game2DFieldManager : RootFieldManagerGeneric<Game2DFieldManager>
{
    public	static readonly string MINIGAME_FIELD_NAME = "Minigame";
    public	static readonly	string FIELD_RESOURCE = "GameMain/Game2DField";

    public	const	int		MINIGAME_LAYER = 12;
    
	protected override void Awake()
	{
        base.Awake();
	}
	
	protected override void Update()
	{
        base.Update();
	}

	protected override void OnDestroy()
	{
        base.OnDestroy();
	}    

    /// <summary>
    /// With every default left in place, this passes layer 12, depth 0 and EPosition.Top; a null
    /// name is handed unchanged to CreateFieldGeneric.
    /// </summary>
    public static Game2DFieldManager CreateField( string i_name = null, int i_layer = MINIGAME_LAYER, float i_depth = 0.0f, RootFieldManager.EPosition i_posType = RootFieldManager.EPosition.Top )
    {
        return CreateFieldGeneric( FIELD_RESOURCE, i_name, i_layer, i_depth, i_posType );
    }
}
}
