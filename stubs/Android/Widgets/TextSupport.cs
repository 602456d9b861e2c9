// Stand-in for the Android platform (Android.Text and its Method/Style namespaces): char sequences, watchers, spans (kept, not drawn).
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence { }
    public interface ISpannable : ISpanned { void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags); }
    public interface IEditable : ISpannable { }
    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    [Flags] public enum SpanTypes { InclusiveInclusive = 18, ExclusiveExclusive = 33 }
    [Flags] public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2 }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        internal readonly List<(Java.Lang.Object what, int start, int end)> spans = new();
        public SpannableString(string source) { text = source ?? ""; }
        public SpannableString(ICharSequence source) : this(source?.ToString()) { }
        public int Length() => text.Length;
        /// <summary>
        /// The flags are dropped and start and end are not checked in this stub; Android's
        /// SpannableString keeps the flags and throws on a range outside the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add((what, start, end));
        public void SetSpan(Java.Lang.Object what, int start, int end, int flags) => SetSpan(what, start, end, (SpanTypes)flags);
        public override string ToString() => text;
    }

    internal sealed class Editable : SpannableString, IEditable { public Editable(string text) : base(text) { } }


    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public static class TextUtils { public enum TruncateAt { Start = 0, Middle = 1 } }

}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject { }
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod { public static IMovementMethod Instance { get; } = new LinkMovementMethod(); }
    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object { }
    public class StyleSpan : CharacterStyle { public StyleSpan(Android.Graphics.TypefaceStyle style) { Style = style; } public Android.Graphics.TypefaceStyle Style { get; } }
    public class UnderlineSpan : CharacterStyle { }
}
