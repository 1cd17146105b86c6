// Stand-in for the native share plug-in: there is no system share sheet, so what would be shared
// is printed.
using System;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void Share(string body, string filePath, string url, string subject)
    {
        Console.WriteLine("[share] " + subject + ": " + body + " " + url + " file " + filePath);
    }
}
