using System;
using System.Threading.Tasks;
using Client.Controls.Base;
using Lib.Log;

namespace Client.Common.ViewModel
{
    public static class RequestExtensions
    {
        /// <summary>
        /// Awaits a server request. On success onSuccess gets the result, which is returned; on an
        /// exception onError is awaited, the error is shown when isShowError, and default is
        /// returned. onCompleted runs last either way.
        /// </summary>
        public static async Task<T> ExecuteRequestTask<T>(this object caller, Task<T> request, string name,
            Action<T> onSuccess = null, Func<Exception, Task> onError = null, Action onCompleted = null,
            bool isShowError = true)
        {
            try
            {
                Log.Info($"{caller.GetType().Name} request {name}");
                var result = await request;
                Log.Info($"{caller.GetType().Name} result {name}: {result}");
                onSuccess?.Invoke(result);
                return result;
            }
            catch (Exception ex)
            {
                Log.Info($"{caller.GetType().Name} exception {name}: {ex}");
                if (onError != null)
                {
                    await onError(ex);
                }
                if (isShowError)
                {
                    RequestViewHelper.Info(ex.Message);
                }
                return default;
            }
            finally
            {
                onCompleted?.Invoke();
            }
        }

        public static Task<T> ExecuteRequestAsync<T>(this object caller, Task<T> request, string name)
        {
            return caller.ExecuteRequestTask(request, name);
        }
    }
}
