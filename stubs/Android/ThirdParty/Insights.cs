// Stands in for Xamarin.Insights (Xamarin's retired crash reporter): reports go to the device log only.
using System;
using AndroidStub;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity { Warning, Error }

        public static void Report(Exception exception = null, Severity warningLevel = Severity.Warning)
        {
            Device.AddLog("insights: " + warningLevel + " " + exception?.GetType().Name + ": " + exception?.Message);
        }
    }
}
