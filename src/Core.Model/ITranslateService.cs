using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Modules.Model;

namespace Core.Model
{
    /// <summary>
    /// The translation server's contract.
    /// </summary>
    public interface ITranslateService
    {
        Task<LanguageType> GetTranslateTextsLangAsync(string text);

        /// <summary>
        /// Translates the file and returns the output's path. Throws
        /// FaultException&lt;SourceLanguageIsWrongException&gt; when the source language is detected
        /// as wrong.
        /// </summary>
        Task<string> MergeTranslateFileAsync(TranslateParam param, Func<StepInfo<CS_MergeTranslateStep>, Task> onStep,
            Func<int, Task> onSplitCount, Func<string, Task> onSplitFileTranslated, CancellationToken token);
    }

    public class SourceLanguageIsWrongException : Exception
    {
        public SourceLanguageIsWrongException(LanguageType detectedLanguageType)
            : base($"The source language is {detectedLanguageType}.")
        {
            DetectedLanguageType = detectedLanguageType;
        }

        public LanguageType DetectedLanguageType { get; }
    }
}
