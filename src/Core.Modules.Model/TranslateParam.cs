/*
 * Carries one file translation request to ITranslateService.MergeTranslateFileAsync as plain
 * settable properties with no validation. The language fields are LanguageType, whose zero member
 * is unknown, so an unset language reads as unknown. TranslateMode and SecretLevel here are the
 * Core.Model types, which are distinct from the same-named client enums.
 */
using System;
using Core.Model;

namespace Core.Modules.Model
{
    public class TranslateParam
    {
        public Guid MessageId { get; set; }
        public bool IsDetectSrcLanguage { get; set; }
        public string SrcFullPath { get; set; }
        public string TgtDir { get; set; }
        public TgtFileTypeForPdfOrImage TgtFileTypeForPdfOrImage { get; set; }
        public LanguageType SrcLanguageType { get; set; }
        public LanguageType TgtLanguageType { get; set; }
        public EBilingualType BilingualType { get; set; }
        public TranslateMode TranslateMode { get; set; }
        public RunMode RunMode { get; set; }

        /// <summary>
        /// Pages a part when the file is to be split; null for no split.
        /// </summary>
        public int? SplitPages { get; set; }

        public SecretLevel SecretLevel { get; set; }
        public int[] PreviousPages { get; set; }
        public string EngineType { get; set; }
        public bool IsEnabledTerm { get; set; }
    }
}
