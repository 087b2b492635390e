/*
 * Checks stored player profiles from Parse users against the game's profile loader, with UI
 * buttons starting Unity coroutines. Each test method builds a user query; ParseQueryCoroutine
 * waits frame by frame for the query to finish and then passes the users to a callback that runs
 * testUser on each one. testUser converts the playerPlist dictionary into nested Hashtables with
 * convert and hands the result to runTestOnUserData, which tries to load a StoredPlayer from it.
 * The progress, total and success fields are shared between these callbacks and Update, which
 * shows progress on the slider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Parse;
using System.Threading.Tasks;

public class StorageImportTest : MonoBehaviour
{
    public UISlider progressBar;

    /// <summary>
    /// Users processed so far and users requested. Only the first page of a runTest chain resets
    /// them.
    /// </summary>
    float progress;
    float total;

    /// <summary>
    /// Number of users whose profile test passed in the current run.
    /// </summary>
    int success;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Guards the division so the slider reads zero until a run has set total.
        if (total > 0)
        {
            progressBar.value = progress / total;
        }
        else
        {
            progressBar.value = 0;
        }

    }


    public void test1()
    {
        StartCoroutine(RunTestOneUser("G:100000001"));
    }

    public void test10()
    {
        StartCoroutine(runTest(10));
    }

    public void test100()
    {
        StartCoroutine(runTest(100));
    }

    public void test1000()
    {
        StartCoroutine(runTest(1000));
    }

    public void test2000()
    {
        StartCoroutine(runTest(2000));
    }

    public void test10000()
    {
        StartCoroutine(runTest(10000));
    }

    public void test100000()
    {
        StartCoroutine(runTest(100000));
    }

    public System.Collections.IEnumerator runTest(int numOfUsers, int skip = 0)
    {
        int usersLeftToProcess = numOfUsers;
        // Each page fetches at most 1000 users, newest updates first. Later pages come from
        // recursive calls with a larger skip.
        int limit = Math.Min(1000, usersLeftToProcess);
        var query = ParseUser.Query.WhereExists("playerPlist")
            .Limit(limit).Skip(skip)
            .OrderByDescending("updatedAt");


        // FindAsync starts as soon as runTest is called. The returned enumerator only waits for
        // the query and then runs the callback.
        return ParseQueryCoroutine(query.FindAsync(), (users) =>
        {
            // Only the first page resets the counters, so total keeps the count asked for by the
            // outermost call.
            if (skip == 0)
            {
                success = 0;
                total = numOfUsers;
                progress = 0;
            }
            foreach (ParseUser user in users)
            {
                if (testUser(user))
                {
                    success++;
                }
                progress++;
            }

            // Subtracts the page size, not the number of users returned. For example, 2500 users
            // gives a page of 1000 at skip 0, then 1000 at skip 1000, then 500 at skip 2000. After
            // that page 0 are left and the summary is logged.
            usersLeftToProcess -= limit;
            if (usersLeftToProcess > 0)
            {
                Debug.Log("Starting more threads" + skip + " :" + limit + "left:" + usersLeftToProcess);
                // A new coroutine is needed because the current one ends once this callback
                // returns.
                StartCoroutine(runTest(usersLeftToProcess, skip + limit));
            }
            else
            {
                Debug.Log("Complete " + total + " Users, Success:" + success + "/" + total);
            }
        });
    }

    public System.Collections.IEnumerator RunTestOneUser(string username = "G:100000001")
    {
        var query = ParseUser.Query.WhereEqualTo("username", username);

        return ParseQueryCoroutine(query.FindAsync(), (users) =>
        {
            foreach (ParseUser user in users)
            {
                testUser(user);
            }
        });

    }

    public System.Collections.IEnumerator ParseQueryCoroutine(Task<IEnumerable<ParseUser>> task, Action<IEnumerable<ParseUser>> action)
    {
        while (!task.IsCompleted) yield return null;
        // A failed or cancelled query is only logged. The callback is skipped, which also ends any
        // runTest chain at that page.
        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log("Faulted or cancelled...");
        }
        else
        {
            action(task.Result);
        }
    }


    bool testUser(ParseUser user)
    {
        string username = user.Username;
        try
        {
            Dictionary<string, object> playerPlist = (Dictionary<string, object>)user["playerPlist"];

            var legacyProfile = convert(playerPlist);
            var res = runTestOnUserData(legacyProfile);
            // A profile that fails to load still counts as a success when its Player table has no
            // rankELO key. If there is no Player entry, the Hashtable lookup gives null,
            // ContainsKey throws, and the catch below handles it.
            if (res == false)
            {
                if (!(((System.Collections.Hashtable)legacyProfile["Player"]).ContainsKey("rankELO")))
                {
                    res = true;
                }

            }
            Debug.Log("LoadData for user: " + username + " result:" + res);
            return res;
        }
        catch (Exception e)
        {
            Debug.LogError("User :" + username + " error:" + e.Message + " callstac:" + e.StackTrace);
            Debug.LogError(e);

            // Any exception counts as a failure, including a missing or non-dictionary playerPlist
            // and a null value inside it.
            return false;
        }
    }



    //convert from Dictionary to hashtable
    //based off of
    //http://stackoverflow.com/questions/1249231/how-do-i-convert-a-net-dictionarystring-string-to-a-net-hashtable

    private System.Collections.Hashtable convert(Dictionary<string, object> dict)
    {
        var hashtable = new System.Collections.Hashtable();
        string profileType = "System.Collections.Generic.Dictionary`2[[System.String, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089],[System.Object, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]], mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
        string profileListType = "System.Collections.Generic.List`1[[System.Object, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]";

        foreach (KeyValuePair<string, object> kp in dict)
        {
            // A null value makes GetType throw, which aborts the whole conversion.
            var type = kp.Value.GetType();
            // Nested dictionaries are converted recursively. The match is on the exact
            // assembly-qualified name string above.
            if (type.AssemblyQualifiedName == profileType)
            {
                hashtable[kp.Key] = convert((Dictionary<string, object>)kp.Value);
            }
            else if (type.FullName == "System.Int64")
            {
                // Int64 values are narrowed to int. In the default unchecked context, values
                // outside the int range wrap around.
                hashtable[kp.Key] = (int)(long)kp.Value;
            }
            else if (type.FullName == profileListType)
            {
                Debug.Log("Is list");
                List<object> listThing = (List<object>)kp.Value;

                // List elements are copied into an ArrayList as they are, without converting
                // nested dictionaries or longs.
                hashtable[kp.Key] = new ArrayList(listThing);
            }
            else
            {
                hashtable[kp.Key] = kp.Value;
                if (type.FullName != "System.String")
                {
                    Debug.Log("Not String");
                }
            }
        }
        return hashtable;
    }

    private bool runTestOnUserData(System.Collections.Hashtable legacyProfile)
    {

        var storedPlayer = new StoredPlayer();


        // The result depends only on the profile being non-null and LoadFromHashtable accepting
        // it. The deck-name and age steps below never change it.
        if (legacyProfile != null && storedPlayer.LoadFromHashtable(legacyProfile))
        {
            string actualDeckName;
            if (legacyProfile.ContainsKey("Player") && (((System.Collections.Hashtable)legacyProfile["Player"]).ContainsKey("firstStarterDeckName")))
            {
                actualDeckName = (string)((System.Collections.Hashtable)legacyProfile["Player"])["firstStarterDeckName"];

            }
            else
            {
                GameLogger.Log("Failed to get firstStarterDeckname");
            }

            var age = LegacyStoreData.getAge();
            // Only a positive age from legacy storage is copied onto the player.
            if (age > 0)
            {
                GameLogger.Log("set age:" + age);
                storedPlayer.AgeRecorded = age;
            }


            return true;
        }

        return false;
    }


}
