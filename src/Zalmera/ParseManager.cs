/*
 * Fetches the cross-promotion game list from the Parse backend and reports the outcome through
 * OnCompleteAllRequests. Initialize starts a chain in which GET_BoughtGames looks up this device's
 * rows in the games table. It then either registers the player, which re-runs the lookup, or
 * refreshes a stale row and requests the cross_marketing entries. Each next step is handed to
 * EventProcessor.QueueEvent from inside a ContinueWith callback instead of being called directly.
 * CallbackLocalComputation merges the two lists into _gamesList; when offline or on a server
 * error, LoadLocalData rebuilds it from cached XML files instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using Parse;
using Zalmera;

namespace Zalmera
{
    public class ParseManager : Singleton<ParseManager>
    {
        /// <summary>
        /// Invoked with the final result of a chain. The error paths invoke it only when cached
        /// entries were loaded, so with no cache and no connection it is never called.
        /// </summary>
        public Action<RequestResult> OnCompleteAllRequests;
        private General.Store selectedStore;
        private int GameID;
        private float GameVersion;

        #region Counters
        int _totalLocalSavedGames;
        #endregion

        #region Parse Parameters
        /// <summary>
        /// Set by GET_BoughtGames to the games row whose game_id equals this game's ID; it stays
        /// null until such a row is found.
        /// </summary>
        games registeredUser;
        /// <summary>
        /// Holds the merged result from RetrieveGamesList or the entries loaded from local XML;
        /// GetGamesList and PromoGame both read from it.
        /// </summary>
        List<CrossPromoGameItem> _gamesList = new List<CrossPromoGameItem>();
        List<cross_marketing> allGamesList = new List<cross_marketing>();
        List<games> boughtGamesList = new List<games>();
        #endregion

        #region PROPERTIES
        public string GetLocalDataPath
        {
            get{ return Application.persistentDataPath; }
        }

		public bool IsOnline
		{
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
		}

        /// <summary>
        /// Returns a new list without this game's own entry, so callers cannot change _gamesList
        /// through it. For example, entries with gameID 3, 7 and 9 and a GameID of 7 give 3 and 9.
        /// </summary>
        public List<CrossPromoGameItem> GetGamesList
        {
            get 
            {
				List<CrossPromoGameItem> ret = new List<CrossPromoGameItem>();

				foreach (CrossPromoGameItem item in _gamesList) 
				{
					if (item.gamesIDData.gameID != GameID)
					{
						ret.Add (item);
					}
				}
				return ret;
            }
        }

        /// <summary>
        /// Returns the first entry not marked installed, in _gamesList order, which is the query's
        /// priority order when fetched online. Returns null when every entry is installed or the
        /// list is empty.
        /// </summary>
        public CrossPromoGameItem PromoGame
        {
            get
            {
                for (int i = 0; i < _gamesList.Count; i++)
                {
                    if (_gamesList[i].gamesIDData.isInstalled == false)
                    {
                        return _gamesList[i];
                    }
                }
                return null;
            }
        }

        public string GetGameItemNamePrefix
        {
            get { return "game_icon_"; }
        }
        #endregion
        #region REQUEST MANAGER
        /// <summary>
        /// Resets the request counter so a fresh chain gets its full allowance of bought-games
        /// lookups.
        /// </summary>
        public void Initialize()
        {
            print("### PARSE MANAGER: Start initialization...");
            counterRequested = 0;

            GET_BoughtGames();
        }
        #endregion
        #region MONOBEHAVIOUR
        /// <summary>
        /// Subclasses are registered before any query so that results come back as games,
        /// cross_marketing and so on. The game ID, version and store are read from
        /// LoadGameData.Instance, so this Awake depends on that instance being available.
        /// </summary>
        void Awake()
        {
            ParseObject.RegisterSubclass<games_id>();
            ParseObject.RegisterSubclass<games>();
            ParseObject.RegisterSubclass<cross_marketing>();
            ParseObject.RegisterSubclass<fishtank>();
            ParseObject.RegisterSubclass<fish>();

            GameID = LoadGameData.Instance.parseGameID;
            GameVersion = LoadGameData.Instance.parseGameVersion;
            selectedStore = LoadGameData.Instance.parseSelectedStore;
            General.SelectedStore = selectedStore;
            // The cached path also serves as the lock object in LoadLocalData.
            persistentDataPath = Application.persistentDataPath;
        }
        #endregion
        #region LOCAL LOADINGS XML
        /// <summary>
        /// Counts the files matching the mask, then reads files named by index from 0 up to count
        /// minus one, not the matched names. For example, three matches read mtg_game_icon_0.xml,
        /// _1 and _2. Each file is deserialized into a Save and wrapped in a CrossPromoGameItem,
        /// replacing the contents of _gamesList.
        /// </summary>
        void LoadLocalData()
        {
            object ThreadLock = persistentDataPath;
            lock (ThreadLock)
            {
                string mask = "mtg_" + GetGameItemNamePrefix + "*.xml";
                string[] fileEntries = Directory.GetFiles(GetLocalDataPath, mask);
                _gamesList.Clear();
                for (int fileNum = 0; fileNum < fileEntries.Length; fileNum++)
                {
                    string xmlText = File.ReadAllText(persistentDataPath + "/mtg_" + GetGameItemNamePrefix + fileNum + ".xml");
                    Save savedData = Utils.Deserialize<Save>(xmlText);
                    CrossPromoGameItem item = new CrossPromoGameItem(savedData);
                   
                    _gamesList.Add(item);
                }            
            }
        }
        #endregion
        #region CALLBACK
        /// <summary>
        /// Runs after the cross-marketing results arrive. It rebuilds _gamesList from allGamesList
        /// and boughtGamesList, then reports ALL_GAMES_ARE_INSTALLED when PromoGame finds no
        /// uninstalled entry, and NO_EXCEPTION otherwise.
        /// </summary>
        void CallbackLocalComputation()
        {
			_gamesList = RetrieveGamesList(allGamesList, boughtGamesList);

            if (OnCompleteAllRequests != null)
            {
                if (PromoGame == null)
                {
                    OnCompleteAllRequests.Invoke(RequestResult.ALL_GAMES_ARE_INSTALLED);
                    return;
                }

                OnCompleteAllRequests.Invoke(RequestResult.NO_EXCEPTION);
            }
        }
        #endregion
        #region RETRIEVING DATA
        /// <summary>
        /// Builds one item per cross_marketing row in query order and marks an item installed when
        /// any of the player's games rows has the same game_id. For example, rows for 3, 7 and 9
        /// with bought games 7 give 7 installed and 3 and 9 not installed. The cost is rows times
        /// bought games.
        /// </summary>
        List<CrossPromoGameItem> RetrieveGamesList(List<cross_marketing> listAll, List<games> listInstalled)
        {
            List<CrossPromoGameItem> resultList = new List<CrossPromoGameItem>();
            print(listAll.Count + " - " + listInstalled.Count);
            for (int i = 0; i < listAll.Count; i++)
            {
                var item = GetNewCrossPromoItem(listAll[i]);
                resultList.Add(item);

                for (int j = 0; j < listInstalled.Count; j++)
                {
                    if (listAll[i].game_id == listInstalled[j].game_id)
                    {
                        item.gamesIDData.isInstalled = true;
                    }
                }
            }

            return resultList;
        }
        #endregion
        #region ErrorHandler
        /// <summary>
        /// Falls back to cached entries and reports CONNECTION_ERROR only when at least one entry
        /// was loaded.
        /// </summary>
        void OnConnectionError()
        {
			print ("### PARSE MANAGER: No Internet connection");

            LoadLocalData();
            if (_gamesList.Count > 0 && OnCompleteAllRequests != null)
                OnCompleteAllRequests.Invoke(RequestResult.CONNECTION_ERROR);
        }

        /// <summary>
        /// Queued through EventProcessor from the ContinueWith callbacks, like the success paths,
        /// so the cache load and the result callback run on the main thread.
        /// SERVER_ERROR is reported only when the cache is non-empty.
        /// </summary>
        void OnError()
        {
			print ("### PARSE MANAGER: Server error");

            LoadLocalData();
            if (_gamesList.Count > 0 && OnCompleteAllRequests != null)
                OnCompleteAllRequests.Invoke(RequestResult.SERVER_ERROR);
        }
        #endregion

        #region PARSE REQUESTS
        /// <summary>
        /// Copies a cross_marketing row and its games_id object into a new CrossPromoGameItem.
        /// cm.games_id must be loaded, which the Include("games_id") in GET_CrossMarketingItems
        /// provides. Timestamps are stored as strings through ToString.
        /// </summary>
        public CrossPromoGameItem GetNewCrossPromoItem(cross_marketing cm)
        {
            CrossPromoGameItem gameItem = new CrossPromoGameItem(null);
            gameItem.crossMarketingData.gameID = cm.game_id;
            gameItem.crossMarketingData.serverIconURL = General.GetIconURL(cm);
            gameItem.crossMarketingData.dateUpdate = General.GetDateUpdate(cm).ToString();
            // Stores the same priority column name that GET_CrossMarketingItems orders by.
            gameItem.crossMarketingData.bannerPriorityColumn = General.GetPriority();
            gameItem.crossMarketingData.serverBigBannerURL = General.GetTopImageURL(cm);
            gameItem.crossMarketingData.serverSmallBannerURL = General.GetBannerURL(cm);
            gameItem.crossMarketingData.updatedAt = cm.UpdatedAt.ToString();

            gameItem.gamesIDData.gameID = cm.games_id.game_id;
            gameItem.gamesIDData.schemeURL = cm.games_id.url_scheme;
            gameItem.gamesIDData.appID = General.GetAppID(cm.games_id);
            gameItem.gamesIDData.typeUpdate = General.GetUpdateType(cm.games_id);
            gameItem.gamesIDData.versionUpdate = General.GetVersionUpdate(cm.games_id);
            gameItem.gamesIDData.storeURL = General.GetStoreUrl(cm.games_id);
            gameItem.gamesIDData.bundleID = General.GetBundle(cm.games_id);
            gameItem.gamesIDData.updatedAt = cm.games_id.UpdatedAt.ToString();

            return gameItem;
        }
        #endregion
        #region POST REQUESTS
        #region
        /// <summary>
        /// Creates a games row for this device and game. It reads Appsflyer's media source and
        /// StoreValidation's SourceStore, so both must be set up before this runs, as
        /// ServicesManager arranges. On success it queues GET_BoughtGames again, which should then
        /// find the row and go on to the cross-marketing request.
        /// </summary>
        void POST_RegisterUser ()
        {
			if (!IsOnline) 
			{
				OnConnectionError ();
				return;
			}

			print ("### PARSE MANAGER: Register user...");

			games gameUser = new games {  user_id = General.GetUDID(),
										  time_stamp = DateTime.Now,
                                          game_id = GameID,
										  os = General.GetOS(),
										  os_version = General.GetOSVersion(),
										  media_source = Appsflyer.Instance.MediaSource,
                                          cracked = StoreValidation.Instance.SourceStore
			};

			gameUser.SaveAsync().ContinueWith(te =>
				{
					if (te.IsFaulted || te.IsCanceled)
					{
						print("### PARSE MANAGER: Error registering user to games table: " + te.Exception.GetBaseException());
						EventProcessor.instance.QueueEvent(OnError);
					}
					else
					{
						print("### PARSE MANAGER: Registering user was successfully complete!");
						EventProcessor.instance.QueueEvent(GET_BoughtGames);
					}
				});
			
		}
        #endregion
        #region
        /// <summary>
        /// Refreshes the timestamp and OS fields on the existing row. Nothing follows on success,
        /// because GET_BoughtGames has already queued the cross-marketing request alongside this
        /// update.
        /// </summary>
        void POST_UpdateUser()
        {
			if (!IsOnline) 
			{
				OnConnectionError ();
				return;
			}
			// Returns silently without reporting anything through OnCompleteAllRequests.
			if (registeredUser == null)
				return;
			print ("### PARSE MANAGER: Update user...");

			registeredUser.time_stamp = DateTime.Now;
			registeredUser.os = General.GetOS ();
			registeredUser.os_version = General.GetOSVersion ();
            
			registeredUser.SaveAsync().ContinueWith (te =>
				{
					if (te.IsFaulted || te.IsCanceled)
					{
						print("### PARSE MANAGER: Error updating user in games table: " + te.Exception.GetBaseException());
						EventProcessor.instance.QueueEvent(OnError);
					}
					else
					{
						print("### PARSE MANAGER: Updating user was successfully complete!");
					}
				});
			
		}
        #endregion
        #endregion
        #region GET REQUESTS
        #region
        /// <summary>
        /// Queries all games rows for this device's UDID. Every row goes into boughtGamesList,
        /// which later marks promoted games installed, and the row matching GameID becomes
        /// registeredUser.
        /// </summary>
        void GET_BoughtGames ()
        {
			if (!IsOnline) 
			{
				OnConnectionError ();
				return;
			}

			print ("### PARSE MANAGER: Check bought games...");
            ParseQuery<games> gameQuery = new ParseQuery<games>().WhereEqualTo("user_id", General.GetUDID());
			
			gameQuery.FindAsync().ContinueWith(tGames =>
				{
					if (tGames.IsFaulted || tGames.IsCanceled)
					{
						print("### PARSE MANAGER: Error getting games table: " + tGames.Exception.GetBaseException());
						EventProcessor.instance.QueueEvent(OnError);
					}
					else
					{
						bool isExist = false;
						IEnumerable<games> gameResult = tGames.Result;
						boughtGamesList.Clear();
						foreach (var game in gameResult)
						{
							if (game.game_id == GameID)
							{
								isExist = true;
								registeredUser = game;
							}
						    boughtGamesList.Add(game);

						}

						// Caps the register-then-lookup loop. The first three successful lookups
						// continue the chain; a fourth only logs and never invokes
						// OnCompleteAllRequests.
						counterRequested++;
						if(counterRequested <= 3){
						if (!isExist)
						{
							EventProcessor.instance.QueueEvent(POST_RegisterUser);
						}
						else
						{
							// An update is queued only when the row's UpdatedAt date differs from
							// today's date, so at most once per day. The cross-marketing request
							// is queued either way, without waiting for the update.
							var savedDate = registeredUser.UpdatedAt;
							if (savedDate.Value.Date != DateTime.Today.Date)
							{
								EventProcessor.instance.QueueEvent(POST_UpdateUser);
							}
							EventProcessor.instance.QueueEvent(GET_CrossMarketingItems);
						}
					   }else{
							UnityEngine.MonoBehaviour.print ("### PARSE MANAGER: To many requestes, stack overflow...");
					   }
					}
				});
			
		}
        #endregion
        #region CrossPromo method
        void GET_CrossMarketingItems ()
        {
			
			if (!IsOnline) 
			{
				OnConnectionError ();
				return;
			}

            print("### PARSE MANAGER: Request all games...");
            // Selects rows whose show-plus-platform column equals 1, ordered by the priority
            // column. It includes the games_id pointer so that GetNewCrossPromoItem can read it
            // without a further fetch.
            ParseQuery<cross_marketing> crossQuery = new ParseQuery<cross_marketing>().OrderBy(General.GetPriority()).Include("games_id").WhereEqualTo("show" + General.GetPlatform(), 1);

			
				crossQuery.FindAsync().ContinueWith(tCrossPromo =>
				{
					if (tCrossPromo.IsFaulted || tCrossPromo.IsCanceled)
					{
						// Unlike the other failure paths this one logs nothing itself; OnError
						// then falls back to the cache.
						EventProcessor.instance.QueueEvent(OnError);
					}
					else
					{
						IEnumerable<cross_marketing> result = tCrossPromo.Result;
						allGamesList.Clear();
						foreach (var gameItem in result)
						{
							allGamesList.Add(gameItem);
						}
						EventProcessor.instance.QueueEvent(CallbackLocalComputation);
						print("### PARSE MANAGER: All requested are completed.");
					}
				});
			
		}
        #endregion
        #endregion
        public enum RequestResult
        {
            NO_EXCEPTION,
            ALL_GAMES_ARE_INSTALLED,
            CONNECTION_ERROR,
            SERVER_ERROR
        }
        /// <summary>
        /// Counts the successful bought-games lookups in one chain; only Initialize resets it.
        /// </summary>
        private int counterRequested;
        private string persistentDataPath;
    }
}
