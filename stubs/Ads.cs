// Stand-ins for the two ad SDKs (Adfurikun's reward video, Zucks' banner and interstitial): no
// ads are fetched or shown; each call prints what was asked.
using System;
using System.Collections;
using UnityEngine;

public class AdfurikunMovieRewardUtility : MonoBehaviour
{
    public enum ADF_MovieStatus
    {
        PLAYING,
        PLAY_SUCCESS,
        REWARD_SUCCESS,
        REWARD_FAIL,
        PLAY_FAIL,
    }

    //Stand-in only: a video is ready unless a test says otherwise
    public bool prepared = true;
    GameObject srcObject;

    public void setMovieRewardSrcObject(GameObject obj)
    {
        srcObject = obj;
    }

    public bool isPreparedMovieReward()
    {
        return prepared;
    }

    public void playMovieReward()
    {
        Console.WriteLine("reward video played");
        Send(ADF_MovieStatus.PLAYING);
        Send(ADF_MovieStatus.REWARD_SUCCESS);
    }

    void Send(ADF_MovieStatus status)
    {
        srcObject.SendMessage("MovieRewardCallback", new ArrayList { (int)status, "hint", "1" });
    }
}

public class ZucksAdNetworkBanner : MonoBehaviour
{
    public void ShowRelative(int width, int height, string nid)
    {
        Console.WriteLine("banner " + width + "x" + height + " shown (" + nid + ")");
    }

    public void Hide()
    {
        Console.WriteLine("banner hidden");
    }
}

public class ZucksAdNetworkInterstitial : MonoBehaviour
{
    public void ShowInterstitial(string nid, string color)
    {
        Console.WriteLine("interstitial shown (" + nid + ", " + color + ")");
    }
}
