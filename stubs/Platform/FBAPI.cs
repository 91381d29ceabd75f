// Stand-in for the Facebook SDK wrapper: Init only marks it as started.
using ElneRo;

public class FBAPI : MonoBehaviourSingleton<FBAPI>
{
    public bool IsInitialized { get; private set; }

    public void Init()
    {
        IsInitialized = true;
    }
}
