// Stands in for the DirectShow filters the program creates by class (Windows' filter graph
// manager, AVI splitter, sample grabber, video and sound renderers).
using System;

namespace DirectShowLib
{
    public class FilterGraph
    {
    }

    public class AviSplitter
    {
    }

    public class SampleGrabber
    {
    }

    public class VideoRendererDefault
    {
    }

    public class DSoundRender
    {
    }
}
