using UnityEngine;

/// <summary>
/// The free launch is ready at first and again when hours have passed since the last one.
/// </summary>
public class PrizeMachineTimer : MonoBehaviour {
    public float hours = 6;

    public bool IsReady () {
        return TimeLeft() == System.TimeSpan.Zero;
    }

    public void Restart () {
        PlayerPrefs.SetString("prizeLaunchTime", System.DateTime.UtcNow.Ticks.ToString());
        PlayerPrefs.Save();
    }

    public System.TimeSpan TimeLeft () {
        string launched = PlayerPrefs.GetString("prizeLaunchTime", string.Empty);
        if (launched == string.Empty) {
            return System.TimeSpan.Zero;
        }
        System.TimeSpan left = new System.DateTime(long.Parse(launched)).AddHours(hours) - System.DateTime.UtcNow;
        return left > System.TimeSpan.Zero ? left : System.TimeSpan.Zero;
    }
}
