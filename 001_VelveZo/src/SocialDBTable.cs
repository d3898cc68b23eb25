using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Shares the answers to the three social questions (UserChoicesEntry) and the worldwide choice
/// counts (ChoiceTotalsEntry) through DynamoDB. The client takes its endpoint, region and keys from
/// the SDK's own settings. Requests run off the main thread; a coroutine waits for each and applies
/// the result in a frame, so nothing here blocks. A failed request is logged and changes nothing.
/// </summary>
public class SocialDBTable : SingletonBehaviour
{
    private static SocialDBTable _instance;
    public static SocialDBTable instance
    {
        get
        {
            if (_instance == null)
            {
                getMain<SocialDBTable>(ref _instance, true, true);
            }
            return _instance;
        }
    }

    /// <summary>
    /// The answer to one question: 1 to 3, or 0 while none is set. It comes from a friend's (or any
    /// player's) entry, or RemoteChoiceSplit picks one; this playthrough then goes on with it, so it
    /// is also what UploadChoices sends. A locked choice is kept as it is by later downloads.
    /// </summary>
    [Serializable]
    public class SocialChoice
    {
        public int choiceValue = 0;
        public string playerName = "";
        public bool locked = false;
    }

    private const string SOCIAL_PLATFORM = "steam";

    private const int ANON_SCAN_LIMIT = 100;

    private static readonly string TOTALS_TABLE = typeof(ChoiceTotalsEntry).GetCustomAttribute<DynamoDBTableAttribute>().TableName;
    private static readonly string TOTALS_KEY = typeof(ChoiceTotalsEntry).GetField(nameof(ChoiceTotalsEntry.ChoiceID)).GetCustomAttribute<DynamoDBHashKeyAttribute>().AttributeName;
    private static readonly string TOTALS_COUNT = typeof(ChoiceTotalsEntry).GetField(nameof(ChoiceTotalsEntry.Count)).GetCustomAttribute<DynamoDBPropertyAttribute>().AttributeName;

    public SocialChoice choice1 = new SocialChoice();
    public SocialChoice choice2 = new SocialChoice();
    public SocialChoice choice3 = new SocialChoice();

    private Dictionary<string, ChoiceTotalsEntry> _choiceTotals = new Dictionary<string, ChoiceTotalsEntry>();
    private AmazonDynamoDBClient _client = null;
    private DynamoDBContext _context = null;

    public void UploadChoices()
    {
        ILocalUser user = Social.localUser;
        if (user == null)
        {
            Debug.LogError("No signed-in user to upload choices for.");
            return;
        }

        UserChoicesEntry entry = new UserChoicesEntry();
        entry.UserID = user.id;
        entry.Username = user.userName;
        entry.SocialPlatform = SOCIAL_PLATFORM;
        entry.Q1Answer = choice1.choiceValue;
        entry.Q2Answer = choice2.choiceValue;
        entry.Q3Answer = choice3.choiceValue;

        Request("Uploading choices", async () => { await _context.SaveAsync(entry); return entry; },
            (UserChoicesEntry saved) => Debug.Log("Uploaded choices of " + saved.Username + ": " + saved.Q1Answer + ", " + saved.Q2Answer + ", " + saved.Q3Answer));
    }

    /// <summary>
    /// Reads the entries of the local user's friends and takes, for each unlocked question, the
    /// answer of a random friend who gave one.
    /// </summary>
    public void LoadRemoteChoicesFromFriends()
    {
        ILocalUser user = Social.localUser;
        if (user == null)
        {
            Debug.LogError("No signed-in user to load friends' choices for.");
            return;
        }

        user.LoadFriends((bool success) =>
        {
            HashSet<string> friendIDs = new HashSet<string>();
            if (success && user.friends != null)
            {
                foreach (IUserProfile friend in user.friends)
                {
                    if (!string.IsNullOrEmpty(friend.id))
                    {
                        friendIDs.Add(friend.id);
                    }
                }
            }

            if (friendIDs.Count == 0)
            {
                Debug.Log("No friends to load choices from.");
                return;
            }

            Request("Loading friends' choices", async () =>
            {
                IBatchGet<UserChoicesEntry> batch = _context.CreateBatchGet<UserChoicesEntry>();
                foreach (string id in friendIDs)
                {
                    batch.AddKey(id);
                }
                await batch.ExecuteAsync();
                return batch.Results;
            }, SetRemoteChoices);
        });
    }

    /// <summary>
    /// Like LoadRemoteChoicesFromFriends, from the entries of any players but the local user.
    /// </summary>
    public void LoadRemoteChoicesFromAnon()
    {
        ILocalUser user = Social.localUser;
        string ownID = user != null ? user.id : null;

        Request("Loading anonymous choices", () =>
            _context.FromScanAsync<UserChoicesEntry>(new ScanOperationConfig { Limit = ANON_SCAN_LIMIT }).GetNextSetAsync(),
            (List<UserChoicesEntry> entries) =>
            {
                entries.RemoveAll(e => e.UserID == ownID);
                SetRemoteChoices(entries);
            });
    }

    public void DownloadChoiceTotals()
    {
        Request("Downloading choice totals", () =>
            _context.ScanAsync<ChoiceTotalsEntry>(new List<ScanCondition>()).GetRemainingAsync(),
            (List<ChoiceTotalsEntry> totals) =>
            {
                _choiceTotals.Clear();
                foreach (ChoiceTotalsEntry totalsEntry in totals)
                {
                    _choiceTotals[totalsEntry.ChoiceID] = totalsEntry;
                }
                Debug.Log("Downloaded " + totals.Count + " choice totals.");
            });
    }

    /// <summary>
    /// Adds one to the count of the choice on the server, which makes the row if needed.
    /// </summary>
    public void IncrementChoiceTotals(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        UpdateItemRequest request = new UpdateItemRequest
        {
            TableName = TOTALS_TABLE,
            Key = new Dictionary<string, AttributeValue> { { TOTALS_KEY, new AttributeValue { S = key } } },
            UpdateExpression = "ADD #count :one",
            ExpressionAttributeNames = new Dictionary<string, string> { { "#count", TOTALS_COUNT } },
            ExpressionAttributeValues = new Dictionary<string, AttributeValue> { { ":one", new AttributeValue { N = "1" } } },
            ReturnValues = ReturnValue.UPDATED_NEW
        };

        Request("Incrementing choice totals of " + key, () => _client.UpdateItemAsync(request),
            (UpdateItemResponse response) => GetChoiceTotals(key).Count = int.Parse(response.Attributes[TOTALS_COUNT].N, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The last downloaded count of the choice; a count of 0 when it has none.
    /// </summary>
    public ChoiceTotalsEntry GetChoiceTotals(string key)
    {
        ChoiceTotalsEntry totals;
        if (!_choiceTotals.TryGetValue(key, out totals))
        {
            totals = new ChoiceTotalsEntry { ChoiceID = key, Count = 0 };
            _choiceTotals[key] = totals;
        }
        return totals;
    }

    private void SetRemoteChoices(List<UserChoicesEntry> entries)
    {
        SetRemoteChoice(choice1, entries, e => e.Q1Answer);
        SetRemoteChoice(choice2, entries, e => e.Q2Answer);
        SetRemoteChoice(choice3, entries, e => e.Q3Answer);
    }

    private static void SetRemoteChoice(SocialChoice choice, List<UserChoicesEntry> entries, Func<UserChoicesEntry, int> answer)
    {
        if (choice.locked)
        {
            return;
        }

        List<UserChoicesEntry> answered = entries.FindAll(e => answer(e) > 0 && answer(e) < 4);
        if (answered.Count == 0)
        {
            return;
        }

        UserChoicesEntry entry = answered[UnityEngine.Random.Range(0, answered.Count)];
        choice.choiceValue = answer(entry);
        choice.playerName = entry.Username ?? "";
    }

    private bool Connect()
    {
        if (_context != null)
        {
            return true;
        }

        try
        {
            _client = new AmazonDynamoDBClient();
            _context = new DynamoDBContextBuilder().WithDynamoDBClient(() => _client).Build();
            return true;
        }
        catch (Exception e)
        {
            _client = null;
            Debug.LogError("Could not set up the choices database client: " + e.Message);
            return false;
        }
    }

    private void Request<T>(string description, Func<Task<T>> request, Action<T> onDone)
    {
        if (!Connect())
        {
            return;
        }
        StartCoroutine(WaitForRequest(description, Task.Run(request), onDone));
    }

    private IEnumerator WaitForRequest<T>(string description, Task<T> task, Action<T> onDone)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.LogError(description + " failed: " + (task.Exception != null ? task.Exception.GetBaseException().Message : "canceled"));
            yield break;
        }
        onDone(task.Result);
    }

    private void OnDestroy()
    {
        if (_context != null)
        {
            _context.Dispose();
        }
        if (_client != null)
        {
            _client.Dispose();
        }
    }
}
