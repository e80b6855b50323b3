/*
 * Builds the credit screen from a pipe-separated text resource, one label per line. Each line
 * gives a name, a description, a vertical spacing value and a flag column. Labels are stacked
 * downward under a grid object. Both the Android back key and OnEndCredit switch the game state
 * back to Field.
 */
using UnityEngine;
using System.Globalization;
using GameSystem;
using Vallara;

namespace UI
{
  internal class CreditUIManager : UIBase
  {
    [SerializeField]
    [Header("Credit")]
    private UILabel m_textPrefab;

    [SerializeField]
    private GameObject m_textGrid;

    [SerializeField]
    private string m_assetFile = "ExternalData/Credit";

    protected override void Awake()
    {
      base.Awake();

      VallaraDebug.NullAssert(m_textGrid, "Not set m_textGrid!");

      Setting();
    }

    protected override void OnAndroidReturn()
    {
      base.OnAndroidReturn();

      SendCommand(EStateCommand.SwitchState, EGameState.Field.ToString());
    }

    /// <summary>
    /// Column order within each credit line; the count of members is also the minimum column count.
    /// </summary>
    private enum EFormat
    {
      Name,
      Description,
      Height,
      FeedOption
    }

    private void Setting()
    {
      TextAsset asset = Resources.Load(m_assetFile) as TextAsset;
      VallaraDebug.NullAssert(asset, "Not found asset " + m_assetFile);

      Vector3 pos = Vector3.zero;
      // TrimEnd below strips the '\r' that CRLF files leave after splitting on '\n'.
      string[] strList = asset.text.Split('\n');
      for(int i = 0, iMax = strList.Length; i < iMax; ++i)
      {
        // 行を列に分割
        string line = strList[i].TrimEnd('\r');
        string[] column = line.Split('|');
        // Lines with fewer than four columns, such as blank lines or a trailing empty line, are
        // skipped.
        if(column.Length < System.Enum.GetValues(typeof(EFormat)).Length)
        {
          continue;
        }

        string name = column[(int)EFormat.Name];
        string desc = column[(int)EFormat.Description];
        // The invariant culture means "1.5" parses the same in every locale; text that is not a
        // number throws.
        float height = float.Parse(column[(int)EFormat.Height], CultureInfo.InvariantCulture);
        // Any non-empty fourth column turns each ASCII and full-width space in the name and
        // description into a line break.
        bool isSpace = column[(int)EFormat.FeedOption] != string.Empty;

        // フォーマットが異なるので合わせる
        if(isSpace)
        {
          name = name.Replace(" ", "\n");
          name = name.Replace("　", "\n");
          desc = desc.Replace(" ", "\n");
          desc = desc.Replace("　", "\n");
        }

        // The description, when present, goes above the name, with a blank line between. For
        // example, "Name|Role|40|" gives "Role\n\nName", and the next label sits 40 units lower.
        string final = string.Empty;
        if(desc.Length > 0)
        {
          final += desc + "\n\n";
        }
        final += name; 

        // テキストを作成
        CreateTextObject(final, i, pos);

        pos.y -= height;
      }
    }

    private void CreateTextObject(string i_text, int i_number, Vector3 i_pos)
    {
      VallaraDebug.NullAssert(m_textPrefab, "not found m_textPrefab!");

      UILabel label = GameObject.Instantiate(m_textPrefab) as UILabel;
      VallaraDebug.NullAssert(label);

      // Named after the source line index, zero-padded (3 becomes "03_Text"), so skipped lines
      // leave gaps in the numbering.
      label.name = i_number.ToString("D2") + "_Text";
      label.text = i_text;
      GameUtility.AttachParentGameObject(label.gameObject, m_textGrid.gameObject);
      label.transform.localPosition = i_pos;
    }

    public void OnEndCredit()
    {
      SendCommand(EStateCommand.SwitchState, EGameState.Field.ToString());
    }
  }
}
