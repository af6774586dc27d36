/*
 * Test component whose public methods find a FacebookStatus or FacebookLeaderboard in the scene
 * and run init, a random score submission or a leaderboard request.
 */
using UnityEngine;
using Galbezo.Social;
using System.Collections.Generic;
using Facebook.Unity;
using Galbezo.Social.Leaderboard;

namespace Galbezo.Social.Facebook
{
    public class FacebookTest : MonoBehaviour
    {
        void Start()
        {
            
        }

        void Update()
        {
            
        }

        public void Init()
        {
            FindObjectOfType<FacebookStatus>().Init(null);
        }

        public void SubmitScore()
        {
            // Random.Range with int arguments excludes the maximum, so scores fall from 0 to 99.
            FindObjectOfType<FacebookLeaderboard>().SubmitScore(UnityEngine.Random.Range(0, 100), null);
        }

        public void RequestLeaderboard()
        {
            FindObjectOfType<FacebookLeaderboard>().RequestLeaderboard((List<Leaderboard.LeaderboardEntry> Result) =>
            {
                Debug.Log("leaderboard receveid");
            });
        }
    }

}
