// Mono.Android has no System.Diagnostics.Activity; on net10.0 it would clash with Android.App.Activity (Media.cs imports both).
global using Activity = Android.App.Activity;
