/*
 * Shows one reward as a card. Assigning RewardID looks the reward up in Norm.RewardTable, draws
 * its thumbnail and score, and sets the lock overlay from the table's unlock state. Selecting the
 * card raises m_onSelect with that ID.
 */
using UnityEngine;
using Vallara;

namespace Gameplay.FieldUI
{
    class FieldUIRewardCard : MonoBehaviour
    {
        [SerializeField]
        private UISprite m_rewardSprite;

        [SerializeField]
        private UISprite m_lockSprite;

        [SerializeField]
        private UILabel m_scoreLabel;
	
        /// <summary>
        /// Starts with an empty handler, so OnSelectReward can invoke it even when nothing has
        /// subscribed.
        /// </summary>
        public event System.Action<int> m_onSelect = delegate {};
			
        private int m_rewardID;
        public int RewardID
        {
            get{ return m_rewardID; }
            set
            {
                m_rewardID = value;
                // The ID is zero-padded to two digits, so an ID of 7 names the object "Reward_07".
                name = "Reward_" + value.ToString("D2");

                var info = Singleton<Norm.RewardTable>.Instance.GetInformation( value );
                VallaraDebug.NullAssert( info, "Not found RewardInfo! id=" + value );
                VallaraDebug.NullAssert( m_rewardSprite, "Not found RewardInfo! id=" + value );
                info.ApplyThumbnailSprite( m_rewardSprite );

                Score = info.Score;

                // Runs last because ApplyUnlock reads RewardID, which must already hold the new
                // value.
                ApplyUnlock ();
            }
        }
        public bool Lock
        {
            get
            {
                VallaraDebug.NullAssert( m_lockSprite, "Not set m_lockSprite!" );
                // Uses activeInHierarchy, so this reads false whenever a parent is inactive, even
                // if the lock sprite itself was set active.
                return m_lockSprite.gameObject.activeInHierarchy;
            }
            set
            {
                VallaraDebug.NullAssert( m_lockSprite, "Not set m_lockSprite!" );
                m_lockSprite.gameObject.SetActive( value );
            }
        }
        private int Score
        {
            get
            {
                VallaraDebug.NullAssert( m_scoreLabel, "Not set m_scoreLabel!" );
                // Reads the score back by parsing the label text, so it relies on the label still
                // holding the number the setter wrote.
                return int.Parse( m_scoreLabel.text );
            }
            set
            {
                VallaraDebug.NullAssert( m_scoreLabel, "Not set m_scoreLabel!" );
                m_scoreLabel.text = value.ToString ();
            }
        }
        void Awake()
        {
        }
        public void ApplyUnlock()
        {
            Lock = !Singleton<Norm.RewardTable>.Instance.IsUnlockedReward( RewardID );
        }
        public void OnSelectReward()
        {
            m_onSelect( RewardID );
        }
    }
}
