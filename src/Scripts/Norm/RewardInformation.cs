/*
 * Holds one reward (wallpaper): the score used to unlock it, the large image's atlas path and
 * sprite name, and a thumbnail atlas path and sprite name. ApplyThumbnailSprite loads the
 * thumbnail atlas through ResourceCache, so repeated calls share one loaded object, and points the
 * given UISprite at it.
 */
using UnityEngine;
using Vallara;
using GameSystem;

namespace Norm
{
    /// <summary>
    /// 報酬 (壁紙) 1つの情報
    /// </summary>
    internal class RewardInformation
    {
        private string m_thumbnailAtlasPath;
        private string m_thumbnailSprite;

        public RewardInformation(int i_score, string i_atlasPath, string i_sprite, string i_thumbnailAtlasPath, string i_thumbnailSprite)
        {
            Score = i_score;
            AtlasPath = i_atlasPath;
            Sprite = i_sprite;
            m_thumbnailAtlasPath = i_thumbnailAtlasPath;
            m_thumbnailSprite = i_thumbnailSprite;
        }

        /// <summary> 解放に使うポイント </summary>
        public int Score { get; private set; }
        /// <summary> 大きい画像のアトラスのリソースパス </summary>
        public string AtlasPath { get; private set; }
        public string Sprite { get; private set; }

        /// <summary>
        /// 一覧用の小さい画像を設定する
        /// </summary>
        public void ApplyThumbnailSprite(UISprite i_sprite)
        {
            VallaraDebug.NullAssert(i_sprite, "Not set i_sprite!");

            // The atlas prefab is only read for its UIAtlas component and is not instantiated.
            GameObject atlas = Singleton<ResourceCache>.Instance.LoadResource(m_thumbnailAtlasPath) as GameObject;
            VallaraDebug.NullAssert(atlas, "Not found atlas! path=" + m_thumbnailAtlasPath);

            i_sprite.atlas = atlas.GetComponent<UIAtlas>();
            i_sprite.spriteName = m_thumbnailSprite;
        }
    }
}
