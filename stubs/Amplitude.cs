// Stand-in for the Amplitude analytics SDK: events are only printed.
using System;
using System.Collections.Generic;

public class Amplitude
{
    static Amplitude instance = new Amplitude();

    public static Amplitude Instance { get { return instance; } }

    public void logEvent(string evt) { Console.WriteLine("[amplitude] " + evt); }

    public void logEvent(string evt, IDictionary<string, object> properties)
    {
        Console.WriteLine("[amplitude] " + evt + " " + string.Join(", ", properties));
    }
}
