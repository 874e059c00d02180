// Stand-in for the DirectShow base classes (CBaseFilter, CBaseRenderer, CBasePin, the sample
// queue and allocator bases) and for the filter-graph setup that the host program builds on
// them. No DirectShow runs on these machines: the base destructors release nothing the code
// shows them owning, the base calls succeed, and graph setup is a plain stand-in: the DXVA setup
// fails (there is no DXVA device), the CPU setup succeeds for a known source kind.
internal partial class Module1
{
	internal static unsafe void DestroyRendererBase(RendererBase* renderer)
	{
	}

	internal static unsafe int crb(RendererBase* renderer)
	{
		return 0;
	}

	internal static unsafe int csw(RendererBase* renderer)
	{
		return 0;
	}

	internal static unsafe int csv(RendererBase* renderer)
	{
		return 0;
	}

	internal static unsafe int crh(RendererBase* renderer, long time)
	{
		return 0;
	}

	internal static unsafe void DestroyTransportFilterBase(TransportFilterBase* filter)
	{
	}

	internal static unsafe void DestroyFilterBase(FilterBase* filter)
	{
	}

	internal static unsafe int StopFilterBase(FilterBase* filter)
	{
		return 0;
	}

	internal static unsafe void DestroyStreamSinkBase(StreamSinkBase* sink)
	{
	}

	internal static unsafe int DestroyPinBase(PinBase* pin)
	{
		return 0;
	}

	/// <summary>Keeps the connection at the pin's 152; E_POINTER for none.</summary>
	internal static unsafe int ConnectPinBase(PinBase* pin, PinConnection* connection)
	{
		if (connection == null)
		{
			return -2147467261;
		}
		*(int*)((byte*)pin + 152) = (int)connection;
		return 0;
	}

	internal static unsafe void DestroySampleQueueBase(SampleQueueBase* queue)
	{
	}

	/// <summary>GetInterface: hands out the interface; E_POINTER for no result slot.</summary>
	internal static unsafe int QueryBaseInterface(UnknownBase* unknown, UnknownInterface** result)
	{
		if (result == null)
		{
			return -2147467261;
		}
		*result = (UnknownInterface*)unknown;
		return 0;
	}

	internal static unsafe void DestroyAllocator(OutputPin.Allocator* allocator)
	{
	}

	internal static unsafe void Destroy(kv* h)
	{
	}

	internal static unsafe void Destroy(io* h)
	{
	}

	internal static unsafe void Destroy(du* h)
	{
	}

	internal static unsafe void Destroy(il* h)
	{
	}

	/// <summary>Connects two pins in the host's graph; there is no graph here.</summary>
	internal static unsafe bool ConnectPins(hj* graph, ej* output, System.Guid* outputType, ej* input, System.Guid* inputType, bool direct)
	{
		return false;
	}

	/// <summary>
	/// Hands a sample to the DXVA decoder's picture table at helper (InterlaceTracker + 0x5c), a
	/// plain stand-in: the sample and both times are ignored, and only the table's pending flag
	/// at 0x6c is marked, which Reset(InterlaceTracker*) clears.
	/// </summary>
	internal static unsafe void SubmitPictureSample(int helper, jl* n, long w, bool x, long t)
	{
		*((byte*)helper + 0x6c) = 1;
	}

	/// <summary>DXVA graph setup: there is no DXVA device here.</summary>
	internal static unsafe bool SetupDxvaGraph(ho** graph, VideoRenderer** video, AudioRenderer** audio, cy* source, lf kind, bool a, bool b, melvimex.DXVAScheduleHelper helper, out melvimex.VideoStreamType videoType, out melvimex.AudioStreamType audioType)
	{
		videoType = default(melvimex.VideoStreamType);
		audioType = default(melvimex.AudioStreamType);
		return false;
	}

	/// <summary>CPU graph setup: succeeds for a known source kind with the default stream types.</summary>
	internal static unsafe bool SetupCpuGraph(ho** graph, VideoRenderer** video, AudioRenderer** audio, cy* source, lf kind, bool a, bool b, melvimex.DXVAScheduleHelper helper, bool c, bool e, out melvimex.VideoStreamType videoType, out melvimex.AudioStreamType audioType)
	{
		videoType = default(melvimex.VideoStreamType);
		audioType = default(melvimex.AudioStreamType);
		return kind != 0;
	}
}
