// Stand-in for the product's translation server, which is not part of this module. It keeps the
// contract the client relies on: it detects a text's language by its script, refuses a file whose
// text is in another language than the source when asked to check, reports progress with short
// waits that honour cancellation, splits a file into parts when asked, and writes the output. The
// translation itself is the real server's and is not rebuilt: the output carries the source content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Model;
using Core.Modules.Model;
using NetRpc.Contract;

namespace Stubs
{
    public class TranslateServer : ITranslateService
    {
        private static readonly TimeSpan StepDelay = TimeSpan.FromMilliseconds(20);

        public Task<LanguageType> GetTranslateTextsLangAsync(string text)
        {
            return Task.FromResult(Detect(text));
        }

        /// <summary>
        /// Writes the output into TgtDir (the source's folder when empty) under the source's name
        /// tagged with the target code, and returns its path. With SplitPages, every that many
        /// lines are one part, written and reported on their own.
        /// </summary>
        public async Task<string> MergeTranslateFileAsync(TranslateParam param, Func<StepInfo<CS_MergeTranslateStep>, Task> onStep,
            Func<int, Task> onSplitCount, Func<string, Task> onSplitFileTranslated, CancellationToken token)
        {
            var source = param.SrcFullPath;
            if (!File.Exists(source))
            {
                throw new FileNotFoundException("The file to translate was not found.", source);
            }
            var lines = await File.ReadAllLinesAsync(source, token);
            var detected = Detect(string.Join("\n", lines));
            if (param.IsDetectSrcLanguage && detected != LanguageType.unknown && detected != param.SrcLanguageType)
            {
                throw new FaultException<SourceLanguageIsWrongException>(new SourceLanguageIsWrongException(detected));
            }
            await Report(onStep, new StepInfo<CS_MergeTranslateStep> { Name = CS_MergeTranslateStep.Prepare }, token);

            var isSplit = param.SplitPages > 0;
            var parts = isSplit ? lines.Chunk(param.SplitPages.Value).ToList() : new List<string[]> { lines };
            if (isSplit)
            {
                await onSplitCount(parts.Count);
            }
            var folder = string.IsNullOrEmpty(param.TgtDir) ? Path.GetDirectoryName(source) : param.TgtDir;
            Directory.CreateDirectory(folder);
            var name = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(source)}_{param.TgtLanguageType}");
            var extension = Path.GetExtension(source);

            for (var i = 0; i < parts.Count; i++)
            {
                var percent = 10 + 80.0 * (i + 1) / parts.Count;
                await Report(onStep, new StepInfo<CS_MergeTranslateStep>
                {
                    Name = CS_MergeTranslateStep.Trans,
                    Percent = percent,
                    Child = new StepInfo<CS_MergeTranslateStep>
                    {
                        Name = CS_MergeTranslateStep.Trans,
                        Percent = percent,
                        Child = new StepInfo<CS_MergeTranslateStep> { Percent = 100, Info = new CS_TranslateStep { Index = i } }
                    }
                }, token);
                if (isSplit)
                {
                    var partPath = $"{name}_{i + 1}{extension}";
                    await File.WriteAllLinesAsync(partPath, parts[i], token);
                    await onSplitFileTranslated(partPath);
                }
            }

            var target = name + extension;
            File.Copy(source, target, true);
            await Report(onStep, new StepInfo<CS_MergeTranslateStep> { Name = CS_MergeTranslateStep.Merge, Percent = 100 }, token);
            return target;
        }

        private static async Task Report(Func<StepInfo<CS_MergeTranslateStep>, Task> onStep, StepInfo<CS_MergeTranslateStep> step,
            CancellationToken token)
        {
            await onStep(step);
            await Task.Delay(StepDelay, token);
        }

        /// <summary>
        /// The language of the script most of the text's letters are in; Japanese wherever kana
        /// appear; unknown when no letter is in a known script.
        /// </summary>
        private static LanguageType Detect(string text)
        {
            var languages = (text ?? "").Select(ScriptOf).Where(language => language != LanguageType.unknown).ToList();
            if (languages.Contains(LanguageType.ja)) return LanguageType.ja;
            return languages.GroupBy(language => language).OrderByDescending(group => group.Count())
                .Select(group => group.Key).FirstOrDefault();
        }

        private static LanguageType ScriptOf(char c)
        {
            if (c >= '\u3040' && c <= '\u30FF') return LanguageType.ja;
            if (c >= '\uAC00' && c <= '\uD7AF' || c >= '\u1100' && c <= '\u11FF') return LanguageType.ko;
            if (c >= '\u4E00' && c <= '\u9FFF') return LanguageType.zh;
            if (c >= '\u0400' && c <= '\u04FF') return LanguageType.ru;
            if (c < '\u0250' && char.IsLetter(c)) return LanguageType.en;
            return LanguageType.unknown;
        }
    }
}
