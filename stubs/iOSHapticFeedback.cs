// Stand-in for the iOS haptic feedback plug-in: there is no device to shake, so a request is only
// printed.
using System;

public class iOSHapticFeedback
{
    public enum iOSFeedbackType { ImpactLight, ImpactMedium, ImpactHeavy }

    static iOSHapticFeedback instance = new iOSHapticFeedback();

    public static iOSHapticFeedback Instance { get { return instance; } }

    public void Trigger(iOSFeedbackType feedbackType) { Console.WriteLine("[haptic] " + feedbackType); }
}
