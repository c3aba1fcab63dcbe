using System.Collections.Generic;

namespace LanbeTix
{
	/// <summary>A load waiting in FileLoader's or ResourcesManager's queue.</summary>
	internal class LoaderRequest
	{
		internal FileResultObject result;
		internal FileLoadedPostProcess successCallback;
		internal FileLoadedPostProcess failedCallback;

		internal LoaderRequest(string path, FileLoadedPostProcess success, FileLoadedPostProcess failed, Dictionary<string, string> args, int argValue)
		{
			result = new FileResultObject();
			result.path = path;
			result.hash = path.GetHashCode();
			result.args = args;
			result.argValue = argValue;
			successCallback = success;
			failedCallback = failed;
		}

		/// <summary>Hands the result to the callbacks: the success callback, then the failed one if it refuses or the load failed.</summary>
		internal void Finish(bool loaded)
		{
			if (loaded && successCallback != null && successCallback(result))
			{
				return;
			}
			if (loaded && successCallback == null)
			{
				return;
			}
			if (failedCallback != null)
			{
				failedCallback(result);
			}
		}
	}
}
