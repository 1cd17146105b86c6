// Stand-in for the Tenjin attribution SDK: events are only printed.
using System;

public class BaseTenjin
{
    public void SendEvent(string eventName) { Console.WriteLine("[tenjin] " + eventName); }
}

public static class Tenjin
{
    static BaseTenjin instance = new BaseTenjin();

    public static BaseTenjin getInstance(string apiKey) { return instance; }
}
