/*
 * Works out which store installed the app. Initialize asks the StoreValidationManager on the same
 * GameObject to validate and receives the result string in ValidateCallback. ValidateCallback maps
 * that string to a store name, which is read through SourceStore.
 */
using UnityEngine;

public class StoreValidation : MonoBehaviour{

	//Instnace of the Class
	public static StoreValidation Instance;

	//Sore ID
	private StoreValidationManager _manager;
	private string _sourceStore;
	public string SourceStore
	{
		get
		{
			// Before any result arrives, or when no store matched, this reads as not_recognized.
			if (_sourceStore == null)
			{
				_sourceStore = "not_recognized";
			}
			return _sourceStore;
		}
	}
			
	public StoreValidationManager Manager
	{
		get
		{
			if (_manager == null)
			{
				_manager = GetComponent<StoreValidationManager>();
			}
			return _manager;
		}
	}

	//Initialization of the class
	public void Initialize()
	{
		Debug.Log ("### VALIDATION: Start initialization...");

		System.Action<string> callback = ValidateCallback;
		Manager.ValidateApp(callback);

	}

	void Awake(){
		Instance = this;
	}


	void ValidateCallback(string result)
	{
		if(result == null){
			result = "fail";
		}
		_sourceStore = null;
        // The checks run in order, so a string containing valid wins over android. A null result
        // becomes fail, matches nothing and leaves SourceStore at not_recognized.
        if (result.Contains("valid")){
            _sourceStore = "appstore";
        }
		else if (result.Contains("android")){
			_sourceStore = "google";
		}
		else if (result.Contains("amazon")){
			_sourceStore = "amazon";
		}

		Debug.Log ("### VALIDATION: complete - store = " + _sourceStore);
	}

}
