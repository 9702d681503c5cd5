/*
 * Static gateway to the translation server. MergeTranslateFileAsync forwards every argument
 * unchanged to Proxy, so Proxy must be set first, as Program.cs does with its stub; otherwise the
 * call throws NullReferenceException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Model;
using Core.Modules.Model;

namespace Core.ClientService.Client
{
    public static class ClientManager
    {
        /// <summary>
        /// The connection to the translation server; the caller sets it.
        /// </summary>
        public static ITranslateService Proxy { get; set; }

        public static Task<string> MergeTranslateFileAsync(TranslateParam param, Func<StepInfo<CS_MergeTranslateStep>, Task> onStep,
            Func<int, Task> onSplitCount, Func<string, Task> onSplitFileTranslated, CancellationToken token)
        {
            return Proxy.MergeTranslateFileAsync(param, onStep, onSplitCount, onSplitFileTranslated, token);
        }
    }
}
