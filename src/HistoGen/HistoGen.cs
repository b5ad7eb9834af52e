/*
 * Builds colour histograms of a texture on the GPU for a shared pool of histogram views, using one
 * compute shader and two static buffers: one for the RGB channels and one for hue, saturation and
 * luma. A view asks for data by setting waiting. UpdateAllHistograms then runs only the passes
 * that waiting views need, each pass being a histogram kernel followed by a median kernel, and
 * clears every flag. Dispose frees both buffers, and the next update allocates them again.
 */
using System.Collections.Generic;
using UnityEngine;

public class HistoGen
{
    private static Shader histoGenShader;
    private static ComputeShader histoGenCompute;
    private static Material histoGenMaterial;
    /// <summary>
    /// Red, Green, Blue and RGB views read histBufferRGB, while Hue, Saturation and Luma views read
    /// histBufferHSY. Each buffer holds 256 + 3 entries of three uints.
    /// </summary>
    private static ComputeBuffer histBufferRGB, histBufferHSY;
    private static int histSampleArea;

    public HistoGenSkin skin;
    public bool waiting;
    private HistoGenChannel _channel;
    public HistoGenChannel channel
    {
        get
        {
            return _channel;
        }

        set
        {
            // Changing the channel drops a pending request made for the old one. Assigning the
            // same value leaves waiting untouched.
            if (value != _channel)
            {
                _channel = value;
                waiting = false;
            }
        }
    }

    public HistoGen(HistoGenChannel channel, HistoGenSkin skin)
    {
    }


    private RenderTexture texture;

    public void Draw(Rect rect)
    {
    }

    private bool SetupMaterial(Rect rect)
    {
        return true;
    }

    private static List<HistoGen> instances = new List<HistoGen>();

    public static void Dispose()
    {
        if (histBufferHSY != null)
        {
            histBufferHSY.Dispose();
            histBufferHSY = null;
        }

        if (histBufferRGB != null)
        {
            histBufferRGB.Dispose();
            histBufferRGB = null;
        }
     
    }

    public static void UpdateAllHistograms(Texture source)
    {
        if (histoGenCompute == null)
            return;

        const int bins = 256 + 3;
        const int entrySize = sizeof(uint) * 3;

        if (histBufferHSY == null)
            histBufferHSY = new ComputeBuffer(bins, entrySize);
        if (histBufferRGB == null)
            histBufferRGB = new ComputeBuffer(bins, entrySize);

        // At most one pass runs per buffer kind, however many views wait: two waiting Red views
        // and one waiting Luma view cause one RGB pass and one HSY pass.
        bool rgb = false;
        bool hsy = false;
        foreach (var instance in instances)
        {
            if (instance.waiting)
            {
                if (instance.channel == HistoGenChannel.Hue ||
                    instance.channel == HistoGenChannel.Saturation ||
                    instance.channel == HistoGenChannel.Luma)
                    hsy = true;
                else
                    rgb = true;
            }
        }

        if (rgb)
            UpdateHistogramBuffer(source, false);
        if (hsy)
            UpdateHistogramBuffer(source, true);

        foreach (var instance in instances)
        {
            instance.waiting = false;
        }
    }

    private static void UpdateHistogramBuffer(Texture source, bool hsy)
    {
        ComputeBuffer histBuffer = hsy ? histBufferHSY : histBufferRGB;
        // Example: a 1920 x 1080 source gives 960 * 540 = 518400 samples, so _MedianPosition below
        // is 259200.
        histSampleArea = (source.width / 2) * (source.height / 2);

        // One thread group covers each 32 x 32 tile, rounded up, so a height of 1080 gives 1080 /
        // 32 = 33.75, which rounds to 34 groups.
        int groupCountX = Mathf.CeilToInt((float)source.width / 32.0f);
        int groupCountY = Mathf.CeilToInt((float)source.height / 32.0f);
        const int groupCountZ = 1;
        
        // Uploading a new zeroed array resets every bin before the histogram kernel adds into it.
        histBuffer.SetData(new HistogramEntry[256 + 3]);
        histoGenCompute.SetInts("_GroupCount", new[] { groupCountX, groupCountY });
        histoGenCompute.SetInts("_SourceDim", new[] { source.width, source.height });

        // Kernel 0 bins RGB and kernel 1 bins hue, saturation and luma. The median kernel then
        // reads the same bound buffer.
        int kernelHistogram = hsy ? 1 : 0;
        histoGenCompute.SetTexture(kernelHistogram, "InputFrame", source);
        histoGenCompute.SetBuffer(kernelHistogram, "Histogram", histBuffer);
        histoGenCompute.Dispatch(kernelHistogram, groupCountX, groupCountY, groupCountZ);

        const int kernelMedian = 2;
        histoGenCompute.SetInt("_MedianPosition", histSampleArea / 2);
        histoGenCompute.SetBuffer(kernelMedian, "Histogram", histBuffer);
        histoGenCompute.Dispatch(kernelMedian, 1, 1, 1);
    }

    public struct HistogramEntry
    {
        public uint x, y, z;
    }
}
