/*
 * Fetches game messages through a short-lived guest session. If the SDK is already initialised,
 * Start skips the fetch and raises AlreadyInitialised. Otherwise it starts a guest session,
 * requests the messages, hands them out through OnMessagesReceived and then ends the session. A
 * failure at the session step or the message step raises OnMessagesFailed instead.
 */
using UnityEngine;
using UnityEngine.Events;
using LootLocker.Requests;

public class LootLockerGetMessages : MonoBehaviour
{
    public UnityEvent<LootLockerGMMessage[]> OnMessagesReceived;
    public UnityEvent OnMessagesFailed;

    /// <summary>
    /// This event is raised in place of a fetch, so its listeners get no messages on that path.
    /// </summary>
    public UnityEvent AlreadyInitialised;

    private void Start()
    {
        if (LootLockerSDKManager.CheckInitialized())
        {
            AlreadyInitialised?.Invoke();
        }
        else
        {
            StartGuestSession();
        }
    }
    public void StartGuestSession()
    {
        LootLockerSDKManager.StartGuestSession(response =>
        {
            if (response.success)
            {
                Debug.Log("Guest Connected");

                GetMessages();
            }
            else
            {
                Debug.Log("Connection Failed");
                OnMessagesFailed?.Invoke();
            }
        });
    }
    private void GetMessages()
    {
        LootLockerSDKManager.GetMessages(response =>
        {
            if (response.success)
            {
                Debug.Log("Successfully retrieved messages");

                OnMessagesReceived?.Invoke(response.messages);

                // The session is ended only after a successful fetch, and a failed request leaves
                // it open.
                EndSession();
            }
            else
            {
                Debug.Log("Error retrieving messages");
                OnMessagesFailed?.Invoke();
            }
        });
    }
    private void EndSession()
    {
        LootLockerSDKManager.EndSession(response =>
        {
            if (response.success)
            {
                Debug.Log("Guest connection ended");
                return;
            }
            else
            {
                Debug.Log("Error ending guest connection");
                return;
            }
        });
    }
}
