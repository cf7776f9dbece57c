/*
 * Wraps the native game services for sign-in, leaderboard display and score reporting.
 * InitGameServiceManager takes the first configured leaderboard's global ID as the clear-stage
 * board and tries to sign in. ShowHighScoreRanking signs in on demand and then retries itself. One
 * instance is created eagerly and shared through Instance.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

namespace PiecePuzzle.Native
{
    public class GameServiceManager
    {
        private static readonly GameServiceManager _instance = new GameServiceManager();
        static public GameServiceManager Instance => _instance;

        /// <summary>
        /// Stays null when no leaderboard is configured, so clear-stage display requests then show
        /// all boards.
        /// </summary>
        private string _clearStageId;
        /// <summary>
        /// True while a leaderboard UI is open, so a second request is ignored until its close
        /// callback runs.
        /// </summary>
        private bool _isShowing;


        public void InitGameServiceManager()
        {
            if (NPSettings.GameServicesSettings.LeaderboardMetadataCollection != null && NPSettings.GameServicesSettings.LeaderboardMetadataCollection.Length > 0)
                _clearStageId = NPSettings.GameServicesSettings.LeaderboardMetadataCollection[0].GlobalID;
            LoginGameService();
        }

        /// <summary>
        /// Returns silently when game services are unavailable; onSignedIn runs only after a
        /// successful sign-in, so a failure ends the chain with a log line.
        /// </summary>
        public void LoginGameService(System.Action onSignedIn = null)
        {
            if (!NPBinding.GameServices.IsAvailable())
            {
                return;
            }

            NPBinding.GameServices.LocalUser.Authenticate((_success, _error) =>
            {
                if (_success)
                {
                    Debug.Log("Sign-In Successfully");
                    Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser);
                    onSignedIn?.Invoke();
                }
                else
                {
                    Debug.Log("Sign-In Failed with error " + _error);
                    
                }
            });
        }

        public void SignOutGameService()
        {
                NPBinding.GameServices.LocalUser.SignOut(
                    (_success, _error) =>
                    {
                        if (_success)
                        {
                            Debug.Log("Local user is signed out successfully!");
                        }
                        else
                        {
                            Debug.Log("Request to signout local user failed.");
                            Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
                        }
                    });
        }

        public void ShowHighScoreRanking(RankingBoardType rankingBoardType)
        {
            // If sign-in fails or is unavailable, the callback never runs, so nothing is shown and
            // no further attempt is made.
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                // shown once the sign-in has finished
                LoginGameService(() => ShowHighScoreRanking(rankingBoardType));
                return;
            }
        
            switch (rankingBoardType)
            {
                case RankingBoardType.clearStage:
                    ShowLeaderBoard(_clearStageId);
                    break;
                case RankingBoardType.showAll:
                    // A null ID opens the view of all leaderboards.
                    ShowLeaderBoard(null);
                    break;
                default:
                    ShowLeaderBoard(null);
                    break;
            }
        }

        /* null globalId ==> Show All board */
        private void ShowLeaderBoard(string globalID)
        {
            if (_isShowing)
                return;

            _isShowing = true;
            // Shows weekly scores.
            NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(globalID, eLeaderboardTimeScope.WEEK,
                _error =>
                {
                    _isShowing = false;
                    Debug.Log("Closed leaderboard UI." + _error);
                });
        }

        /// <summary>
        /// Sends only clearStage scores; other board types are ignored.
        /// </summary>
        public void ReportScore(RankingBoardType boardType, int score)
        {
            switch (boardType)
            {
                case RankingBoardType.clearStage:
                    ReportScore(_clearStageId, score);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Success is silent; a failure is only logged, not retried.
        /// </summary>
        private void ReportScore(string globalID, int score)
        {
            NPBinding.GameServices.ReportScoreWithGlobalID(globalID, score,
                (_success, _error) =>
                {
                    if (_success)
                    {
                    }
                    else
                    {
                        Debug.Log(string.Format("[YC] Request to report score to leaderboard with GID= {0} failed.", globalID));
                        Debug.Log(string.Format("[YC] Error= {0}.", _error.GetPrintableString()));
                    }
                });
        }


        private void OnLoadScoresFinished(Score[] _scores, Score _localUserScore, string _error)
        {
            Debug.Log("[YC] OnLoad Score Finished");
        }
    }
}
