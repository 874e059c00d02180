using System;

namespace melvimex
{
	/// <summary>
	/// The managed side of a capture: the renderer's notifications reach its users as events.
	/// </summary>
	public class DShowCapture
	{
		public event Action RenderedSampleVideoData;
		public event Action<int, int> ResolutionChanged;
		public event Action<Exception> RenderingError;
		public event Action<bool, bool> AnalyzedGrabInfo;

		internal void OnRenderedSampleVideoData()
		{
			RenderedSampleVideoData?.Invoke();
		}

		internal void OnResolutionChanged(int width, int height)
		{
			ResolutionChanged?.Invoke(width, height);
		}

		internal void OnRenderingError(Exception error)
		{
			RenderingError?.Invoke(error);
		}

		internal void OnAnalyzedGrabInfo(bool first, bool second)
		{
			AnalyzedGrabInfo?.Invoke(first, second);
		}
	}
}
