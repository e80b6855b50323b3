/*
 * Declares shared enums for input keys, game states, state commands and minigame kinds, each
 * numbered in declaration order except where GameKey restarts.
 */
namespace GameSystem
{
	/// <summary>
	/// 共有キー.
	/// </summary>
	public enum GameKey
	{
        // タッチ物理1
        TOUCH_1,
        // タッチ物理2
        TOUCH_2,
        // タッチ物理3
        TOUCH_3,

		// 下
		DOWN = 0,
		// 左
		LEFT,
		// 右
		RIGHT,
		// 上
		UP,

		/// <summary>
		/// DOWN restarts at 0, so DOWN, LEFT and RIGHT share 0 to 2 with the touch keys, and NO_0
		/// follows UP (3) as 4.
		/// </summary>
		NO_0,
		NO_1,
		NO_2,
		NO_3,
		NO_4,
		NO_5,
		NO_6,
		NO_7,
		NO_8,
		NO_9,

		INSERT,
		DELETE,
		HOME,
		END,
		PAGE_UP,
		PAGE_DOWN,

		F1,
		F2,
		F3,
		F4,
		F5,
		F6,
		F7,
		F8,
		F9,
		F10,
		F11,
		F12,

		ESCAPE,
    }
	public enum EGameState : int
	{
		Title,
		Terms,
		Field,
		Farm,
		PictureBook,
		Credit,
		IncursionMap,
		Help,
		Prologue,
		Ending,
		/// <summary>
		/// Total is 10, the count of states above it; the minigame states and None lie after it, at
		/// 11 to 13.
		/// </summary>
		Total,

        // ミニゲーム
        SettingMinigame,
        MinigameMain,

		None,
    }
	public enum EStateCommand
	{
		SwitchState,
		SwitchMenu,
		PushedButton,
		FinishOpen,
		FinishClose,
    }
}

namespace GameSystem.Minigame
{
    public enum EMinigameType : int
    {
        UFO,
        Space,
    }

    public enum EUFOSpecialDataType : int
    {
        BombItem,
        LineSeed,
        WalkMandragora,
        SwitchTarget,
        SwitchRoute,
    }
}
