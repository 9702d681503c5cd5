/*
 * Holds process-wide client settings in a single instance, Current, whose properties any code can
 * read or replace without locking. Program.cs fills Flags and AllFlags with two separate FlagModel
 * lists built from LanguageType names.
 */
using System.Collections.Generic;
using Client.Controls.Base;
using Client.EntityModels.Enums;

namespace Client.Service.StaticService
{
    /// <summary>
    /// The client's state for this process; the shell fills the user's languages after login.
    /// </summary>
    public class CacheService
    {
        public static CacheService Current { get; } = new CacheService();

        public bool IsBatchTranslate { get; set; }
        public bool IsDragToTranslating { get; set; }
        public EdgeType UIEdgeType { get; set; }
        public int? SplitPages { get; set; }
        public bool IsOffVersion { get; set; }
        public OffType OffType { get; set; }
        public bool IsDebug { get; set; }
        public bool IsAdminDebug { get; set; }
        public bool IsEnabledTerm { get; set; }
        public List<FlagModel> Flags { get; set; } = new List<FlagModel>();
        public List<FlagModel> AllFlags { get; set; } = new List<FlagModel>();
    }

    /// <summary>
    /// A separate type from Core.Model.TranslateMode, with the same member names in the same order.
    /// </summary>
    public enum TranslateMode
    {
        faster,
        precise,
        orinigalLayout
    }
}
