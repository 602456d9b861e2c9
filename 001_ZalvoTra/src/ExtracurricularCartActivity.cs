/*
 * Represents one activity placed in the extracurricular cart, both filled from JSON and stored as
 * a SQLite row. Money amounts stay strings, with separate raw and formatted forms.
 */
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class ExtracurricularCartActivity
    {
        /// <summary>
        /// SQLite-net uses this as the row key, so the table holds at most one row per activity
        /// UUID.
        /// </summary>
        [PrimaryKeyAttribute]
        public string UUID_activity { get; set; }
        public string ActivityName { get; set; }
        public string UUID_parent { get; set; }
        public string UUID_child { get; set; }
        public string ChildName { get; set; }
        public string ChildPicture { get; set; }
        public string ISO { get; set; }
        public string TeacherName { get; set; }
        public string TeacherNameLabel { get; set; }
        public string TeacherAlias { get; set; }
        public string Cost { get; set; }
        public string FormatedCost { get; set; }
        public string TotalToPay { get; set; }
        public string FormatedTotalToPay { get; set; }


        public ExtracurricularCartActivity()
        {
     
        }

        /// <summary>
        /// Each key is read in its own try. The fallbacks of empty text or "0" apply only when a
        /// value cannot convert to string, because a missing key converts to null without throwing.
        /// </summary>
        public ExtracurricularCartActivity(JObject json)
        {
            try { UUID_activity = (string)json.SelectToken("uuid_activity"); } catch { UUID_activity = ""; }
            try { ActivityName = (string)json.SelectToken("activity_name"); } catch { ActivityName = ""; }
            try { UUID_parent = (string)json.SelectToken("uuid_parent"); } catch { UUID_parent = ""; }
            try { UUID_child = (string)json.SelectToken("uuid_child"); } catch { UUID_child = ""; }
            try { ChildName = (string)json.SelectToken("child_name"); } catch { ChildName = ""; }
            try { ChildPicture = (string)json.SelectToken("child_picture"); } catch { ChildPicture = ""; }
            try { ISO = (string)json.SelectToken("iso"); } catch { ISO = ""; }
            try { TeacherName = (string)json.SelectToken("teacher_name"); } catch { TeacherName = ""; }
            try { TeacherNameLabel = (string)json.SelectToken("teacher_name_label"); } catch { TeacherNameLabel = ""; }
            try { TeacherAlias = (string)json.SelectToken("teacher_alias"); } catch { TeacherAlias = ""; }
            try { Cost = (string)json.SelectToken("cost"); } catch { Cost = "0"; }
            try { FormatedCost = (string)json.SelectToken("formated_cost"); } catch { FormatedCost = "0"; }
            // Key lookups are case-sensitive, so these two keys must match their camelCase and
            // PascalCase spellings exactly, unlike the snake_case keys above.
            try { TotalToPay = (string)json.SelectToken("totalToPay"); } catch { TotalToPay = "0"; }
            try { FormatedTotalToPay = (string)json.SelectToken("FormatedTotalToPay"); } catch { FormatedTotalToPay = "0"; }
        }
    }
}
