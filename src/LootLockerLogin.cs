/*
 * Links a MetaMask wallet to a LootLocker white-label account and drives the login screens. When
 * MetaMaskLogin reports splicers, CreateAccount signs up with the wallet address and logs in, and
 * it also logs in when the account already exists. Login stores the player ID and checks the
 * player name, showing a username prompt when the name is empty. Once a name exists, the wallet's
 * splicer IDs are merged into stored player data and the welcome screen is shown. PlayerID and
 * PlayerName are static, so other components can read them after login.
 */
using LootLocker.Requests;
using MetaMask.Unity;
using System;
using System.Linq;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class LootLockerLogin : MonoBehaviour
{
    public UnityEvent OnSuccessfulLogin;
    public UnityEvent OnSuccessfulLogout;
    public static string PlayerID;
    public static string PlayerName;

    public GameObject splicersFoundScreen, usernameNotFoundScreen, welcomeScreen;
    public TMP_InputField usernameInput;
    public TextMeshProUGUI welcomeUsername;
    void Awake()
    {
        // A MetaMaskLogin must exist in the scene, because FindObjectOfType returns null otherwise
        // and this line throws.
        FindObjectOfType<MetaMaskLogin>().OnSplicersFound.AddListener(CreateAccount);

        // If the SDK is already initialised, the flow goes straight to the welcome screen, and
        // PlayerName keeps whatever value it last held.
        CheckInitStatus();
    }

    void CheckInitStatus()
    {
        if (LootLockerSDKManager.CheckInitialized())
        {
            SuccessfullyLoggedIn();
        }
    }

    public void Login(string _address)
    {
        // The wallet address is passed as both credentials, matching the sign-up in CreateAccount.
        // A failed login returns with no change of screen.
        LootLockerSDKManager.WhiteLabelLoginAndStartSession(_address, _address, false, response =>
        {
            if (!response.success)
                return;

            PlayerID = response.SessionResponse.player_id.ToString();

            Debug.Log(PlayerID);

            CheckUsername();
        });
    }

    void CheckUsername()
    {
        LootLockerSDKManager.GetPlayerName(response =>
       {
           if (response.success)
           {
               // An account without a name stays on the username screen until SetUsername
               // succeeds.
               if (String.IsNullOrEmpty(response.name))
               {
                   splicersFoundScreen.SetActive(false);
                   usernameNotFoundScreen.SetActive(true);
               }
               else
               {
                   Debug.Log("Successfully logged in");

                   PlayerName = response.name;

                   CreateSplicerCollection();

                   SuccessfullyLoggedIn();
               }
           }
       });
    }

    public void SetUsername()
    {
        string username = usernameInput.text;

        // Empty input is ignored, so submitting with no name does nothing.
        if (String.IsNullOrEmpty(username))
            return;

        LootLockerSDKManager.SetPlayerName(username, response =>
        {
            if (response.success)
            {
                Debug.Log("Successfully logged in");
                PlayerName = username;

                CreateSplicerCollection();
                SuccessfullyLoggedIn();
            }
        });
    }

    [ContextMenu("LoginTest")]
    public void CreateAccount()
    {
        var address = MetaMaskUnity.Instance.Wallet.SelectedAddress;

        LootLockerSDKManager.WhiteLabelSignUp(address, address, response =>
        {
            if (response.success)
                Login(address);
            else
            {
                Debug.Log("Error signing up:" + response.Error);
                // A sign-up that fails because the account already exists falls through to a
                // normal login, while any other error stops after logging.
                if (response.Error.Contains("already exists"))
                    Login(address);
            }
        });
    }

    void CreateSplicerCollection()
    {
        LootLockerSDKManager.GetSingleKeyPersistentStorage("splicersUsed", (response =>
        {
            if (response.success)
            {
                if (response.payload != null)
                {
                    Debug.Log("Successfully retrieved player storage with value: " + response.payload.value);
                    UpdateOrCreateSplicerCollection(response.payload.value);
                }
                else
                {
                    Debug.Log("Item with key does not exist");
                    UpdateOrCreateSplicerCollection();
                }
            }
            else
            {
                Debug.Log("Error getting player storage");
            }

        }));
    }
    /// <summary>
    /// Storage holds the IDs as one semicolon-separated string. With "3;7" stored and wallet IDs 7
    /// and 9, Union keeps the wallet order and appends the new stored IDs, giving "7;9;3". With
    /// nothing stored, the wallet IDs are saved as they are.
    /// </summary>
    void UpdateOrCreateSplicerCollection(string _currentSplicers = "")
    {
        //Getting ids
        BigInteger[] splicerIDs = FindObjectOfType<MetaMaskLogin>().GetSplicerIDs().ToArray();
        BigInteger[] splicersToSave = splicerIDs;

        if (!String.IsNullOrEmpty(_currentSplicers))
        {
            //Converting string to BigInteger array
            BigInteger[] currentSplicerIDs = Array.ConvertAll(_currentSplicers.Split(";"), s => BigInteger.Parse(s));

            //Combining two arrays and removing duplicates
            splicersToSave = splicerIDs.Union(currentSplicerIDs).ToArray();
        }

        string value = string.Join(";", splicersToSave);

        LootLockerSDKManager.UpdateOrCreateKeyValue("splicersUsed", value, (response) =>
        {
            if (response.success)
            {
                Debug.Log("Successfully updated player storage");
                return;
            }
            else
            {
                Debug.Log("Error updating player storage");
                return;
            }
        });
    }

    void SuccessfullyLoggedIn()
    {
        welcomeUsername.text = PlayerName;
        usernameNotFoundScreen.SetActive(false);
        splicersFoundScreen.SetActive(false);
        welcomeScreen.SetActive(true);

        // This is raised both after a fresh login and when Awake finds the SDK already
        // initialised.
        OnSuccessfulLogin?.Invoke();
    }

    public void Logout()
    {
        LootLockerSDKManager.EndSession(response =>
        {
            if (response.success)
            {
                Debug.Log("Logged out");
                // The wallet is disconnected only after the session has ended, so a failed logout
                // leaves both connected.
                MetaMaskUnity.Instance.Disconnect();
                OnSuccessfulLogout?.Invoke();
                return;
            }
            else
            {
                Debug.Log("Error logging out");
                return;
            }
        });
    }
}
