// Stand-in for the Firebase Cloud Messaging wrapper: no push service here, so no token or message ever arrives.
using System;
using System.Collections.Generic;
using ElneRo;

public class FirebaseAPI : MonoBehaviourSingleton<FirebaseAPI>
{
    public bool IsInitialized { get; private set; }

    /// <summary>Keeps the handlers; they are never called, as no push service is reached.</summary>
    public void Init(Action<string> onTokenReceived, Action<string, IDictionary<string, string>> onMessage)
    {
        IsInitialized = true;
    }
}
