// Stand-in for the Google Analytics client: nothing is sent anywhere; each hit is printed and
// kept in Sent for tests.
using System;
using System.Collections.Generic;

public enum GoogleAnalyticsHitType
{
    EVENT,
}

public class GoogleAnalytics
{
    public static readonly GoogleAnalytics Client = new GoogleAnalytics();
    public static readonly List<string> Sent = new List<string>();
    GoogleAnalyticsHitType hitType;
    string category, action;

    public void CreateHit(GoogleAnalyticsHitType type)
    {
        hitType = type;
        category = action = null;
    }

    public void SetEventCategory(string value)
    {
        category = value;
    }

    public void SetEventAction(string value)
    {
        action = value;
    }

    public void Send()
    {
        string hit = hitType + " " + category + " / " + action;
        Sent.Add(hit);
        Console.WriteLine("analytics " + hit);
    }
}
