/*
 * Holds the health and damage multipliers for enemies. Both are recomputed from the round number
 * each time the SurvivalGameManager found at start raises RoundChanged. Effect modules read the
 * damage multiplier when they initialise, so a later change applies only to modules that start
 * afterwards. A context-menu test sends a JSON-RPC request and logs the reply.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class EnemyScaling : Singleton<EnemyScaling>
{
    private float m_healthMultiplier = 1.0f;
    private float m_damageMultiplier = 1.0f;
    public float GetHealthMultipler() { return m_healthMultiplier; }
    public float GetDamageMultipler() { return m_damageMultiplier; }

    void Start()
    {
        FindObjectOfType<SurvivalGameManager>().RoundChanged.AddListener(UpdateMultipliers);
    }

    void UpdateMultipliers(int _round, RoundType _roundType)
    {
        // Both grow linearly from round 0: round 10 gives 1.5× health and 1.1× damage. The round
        // type is not used.
        m_healthMultiplier = 1 + _round * 0.05f;
        m_damageMultiplier = 1 + _round * 0.01f;
    }

    /// <summary>
    /// This can be run from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("TestAPI")]
    void Test()
    {
        StartCoroutine(Tester());
    }

    IEnumerator Tester()
    {
        string url = "https://eth-mainnet.alchemyapi.io/v2/YOUR_ALCHEMY_API_KEY";
        string contractAddress = "0x00000000000000000000000000000000000000b2";
        string functionSignature = "0x06fdde03000000000000000000000000";
        string body =
        $@"
        {{
        ""jsonrpc"": ""2.0"",
        ""method"": ""eth_call"",
        ""params"": [
            {{
                ""to"": ""{contractAddress}"",
                ""data"": ""{functionSignature}""
            }},
            ""latest""
        ],
        ""id"": 1
        }}";

        string newBody = $@"{{""id"":1,""jsonrpc"":""2.0"",""method"":""eth_call"",""params"":[{{""to"":""{contractAddress}"",""gas"":""0x00"",""gasPrice"":""0x09184e72a000"",""value"":""0x00"",""data"":""{functionSignature}""}}]}}";

        newBody = @"{""id"":1,""jsonrpc"":""2.0"",""method"":""eth_call"",""params"":[{""to"":""0x00000000000000000000000000000000000000b2"",""data"":""0x06fdde03000000000000000000000000""}]}";

        // The payload is newBody as last assigned, encoded as UTF-8.
        byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(newBody);

        using UnityWebRequest request = new UnityWebRequest(url, "POST");
        request.uploadHandler = new UploadHandlerRaw(jsonToSend);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        // The coroutine waits here, without blocking the frame, until the request completes.
        yield return request.SendWebRequest();

        // Connection and HTTP protocol failures are logged as errors. Any other result, including
        // success, logs the response text.
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError("Request error: " + request.error);
        }
        else
        {
            Debug.Log("Response: " + request.downloadHandler.text);
        }

    }
}
