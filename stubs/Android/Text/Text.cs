// Stands in for Android.Text and Android.Text.Method (Mono.Android): text change events.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    /// <summary>
    /// IEditable declares no editing members here, unlike Android's Editable, which has Append,
    /// Insert, Replace and Clear.
    /// </summary>
    public interface IEditable : Java.Lang.ICharSequence { }

    internal sealed class Editable : Java.Lang.Object, IEditable
    {
        public Editable(string text) : base(text) { }
    }

    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }
}

namespace Android.Text.Method { internal static class ImportedOnly { } }
