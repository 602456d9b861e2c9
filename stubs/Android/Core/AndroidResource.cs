// Stand-in for the Android platform (Android.Resource = android.R, Android.Manifest): the few framework ids the app names.
using System.Collections.Generic;

namespace Android;

public sealed partial class Resource
{
    public static class Id { public const int Content = 0x01020002; public const int Empty = 0x01020004; public const int Home = 0x0102002c; public const int List = 0x0102000a; public const int Text1 = 0x01020014; public const int Text2 = 0x01020015; }
    public static class Layout { public const int SimpleListItem1 = 0x01090003; public const int SimpleListItem2 = 0x01090004; public const int SimpleSpinnerItem = 0x01090008; public const int SimpleSpinnerDropDownItem = 0x01090009; public const int SimpleListItemSingleChoice = 0x01090010; public const int SelectDialogSingleChoice = 0x01090012; }
    public static class Color { public const int Transparent = 0x0106000d; }
    public static class Animator { public const int FadeIn = 0x010b0000; public const int FadeOut = 0x010b0001; }
    public static class Drawable { public const int IcDialogAlert = 0x01080027; }
    public static class Attribute { public const int StateChecked = 0x010100a0; public const int StatePressed = 0x010100a7; }

    static readonly Dictionary<string, string> javaNames = new() { ["SimpleListItem1"] = "simple_list_item_1", ["SimpleListItem2"] = "simple_list_item_2", ["SimpleListItemSingleChoice"] = "simple_list_item_single_choice" };

    /// <summary>C# field name → android.R name ("SimpleSpinnerItem" → "simple_spinner_item", "Text1" → "text1").</summary>
    internal static string JavaName(string field)
    {
        if (javaNames.TryGetValue(field, out var n)) return n;
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < field.Length; i++) { if (i > 0 && char.IsUpper(field[i])) sb.Append('_'); sb.Append(char.ToLowerInvariant(field[i])); }
        return sb.ToString();
    }
}

public sealed class Manifest : Java.Lang.Object
{
    public static class Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string ManageExternalStorage = "android.permission.MANAGE_EXTERNAL_STORAGE";
        public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        public const string WriteCalendar = "android.permission.WRITE_CALENDAR";
        public const string WriteContacts = "android.permission.WRITE_CONTACTS";
        public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
    }
}
