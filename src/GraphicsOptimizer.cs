/*
 * Picks a graphics quality tier and applies it to Unity's QualitySettings, and also provides
 * switches for anti-aliasing, bloom and SSAO. Set runs from Start and reads the saved level from
 * PlayerDataManager.QualityLevel. When that level is Auto, DetectHardware grades system memory,
 * video memory and screen size from 0 to 2, takes the lowest, and forces Low for a single core or
 * a single-threaded GPU. SetQuality then calls one Set* method for the tier, which writes the tier
 * back and sets texture resolution, anisotropic filtering and isLimitSkinnedMeshes.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class GraphicsOptimizer : Singleton<GraphicsOptimizer>
{
    private const string Prefix = "GraphisOptimizer ";

    /// <summary>
    /// Low to Ultra equal the stored integer level; Auto (-1) means no tier is chosen yet and
    /// triggers detection.
    /// </summary>
    public enum Performance
    {
        Auto = -1,
        Ultra = 4,
        VeryHigh = 3,
        High = 2,
        Medium = 1,
        Low = 0
    };

    public Performance PerformanceLevel = Performance.Auto;

    [HideInInspector]
    public bool isLimitSkinnedMeshes;

    [HideInInspector]
    public bool isBloom;

    [HideInInspector]
    public bool isSSAO;

    /// <summary>
    /// Thresholds DetectHardware grades against: memory in MB, screen size in pixels on the longer
    /// side.
    /// </summary>
    public int SystemMemoryRecommended = 512;
    public int VideoMemoryRecommened = 128;
    public int ScreenSizeRecommended = 1024;
    public int ProcessorCoresRecommended = 2;

    [HideInInspector]
    public int VideoMemory;

    [HideInInspector]
    public int SystemMemory;

    [HideInInspector]
    public int MaxSreenSide;

    [HideInInspector]
    public int ProcessorCores;

    [HideInInspector]
    public bool hasMutithreadedGPU;

    [HideInInspector]
    public bool hasLowMemory;

    /// <summary>
    /// Per-resource grades from 0 to 2 set by DetectHardware; the detected tier is their minimum.
    /// </summary>
    private int VideoMemoryLevel;
    private int SystemMemoryLevel;
    private int ScreenSizeLevel;

    private void Start()
    {
        Set();
    }

    public void Set()
    {
        // A stored -1 becomes Auto; whatever is stored overrides the inspector value.
        PerformanceLevel = (Performance)PlayerDataManager.QualityLevel;

        if (PerformanceLevel == Performance.Auto)
        {
            DetectHardware();
        }

        // Runs with or without detection, so a saved tier is reapplied on every Set.
        SetQuality();
    }

    private void DetectHardware()
    {
        VideoMemory = SystemInfo.graphicsMemorySize;
        SystemMemory = SystemInfo.systemMemorySize;
        MaxSreenSide = Mathf.Max(Screen.width, Screen.height);
        ProcessorCores = SystemInfo.processorCount;
        hasMutithreadedGPU = SystemInfo.graphicsMultiThreaded;
        // With the default 512 this is true below 256 MB.
        hasLowMemory = SystemMemory < SystemMemoryRecommended / 2;

        Debug.Log(Prefix + "Cores count " + ProcessorCores);

        // Integer math with a tolerance of one thirty-second: with 512 recommended, 496 MB or more
        // gives 2, 240 MB or more gives 1 (256 - 240 = 16), and anything less gives 0.
        if (SystemMemoryRecommended - SystemMemory <= SystemMemoryRecommended / 32)
        {
            SystemMemoryLevel = 2;
        }
        else if (SystemMemoryRecommended / 2 - SystemMemory <= SystemMemoryRecommended / 32)
        {
            SystemMemoryLevel = 1;
        }
        else
        {
            SystemMemoryLevel = 0;
        }

        Debug.Log(Prefix + "System memory " + SystemMemory + "MB");

        // Same grading with 128 recommended: 124 MB or more gives 2, 60 MB or more gives 1, and
        // less gives 0.
        if (VideoMemoryRecommened - VideoMemory <= VideoMemoryRecommened / 32)
        {
            VideoMemoryLevel = 2;
        }
        else if (VideoMemoryRecommened / 2 - VideoMemory <= VideoMemoryRecommened / 32)
        {
            VideoMemoryLevel = 1;
        }
        else
        {
            VideoMemoryLevel = 0;
        }

        Debug.Log(Prefix + "Video memory " + VideoMemory + "MB");

        if (hasMutithreadedGPU)
        {
            Debug.Log(Prefix + "Multithreaded GPU");
        }
        else
        {
            Debug.Log(Prefix + "Singlethreaded GPU");
        }

        // With 1024 recommended, a longer side of 1920 gives 2, 800 gives 1 and 480 gives 0.
        if (MaxSreenSide >= ScreenSizeRecommended)
        {
            Debug.Log(Prefix + "Screen size greater than 1024");
            ScreenSizeLevel = 2;
        }
        else if (MaxSreenSide >= ScreenSizeRecommended / 2)
        {
            Debug.Log(Prefix + "Screen size lower than 1024");
            ScreenSizeLevel = 1;
        }
        else
        {
            Debug.Log(Prefix + "Screen size lower than 512");
            ScreenSizeLevel = 0;
        }

        // These three checks only log, and a tie prints more than one line.
        if (SystemMemoryLevel >= VideoMemoryLevel &&
            SystemMemoryLevel >= ScreenSizeLevel)
        {
            Debug.Log(Prefix + "System memory bound");
        }

        if (VideoMemoryLevel >= SystemMemoryLevel &&
            VideoMemoryLevel >= ScreenSizeLevel)
        {
            Debug.Log(Prefix + "Video memory bound");
        }

        if (ScreenSizeLevel >= SystemMemoryLevel &&
            ScreenSizeLevel >= VideoMemoryLevel)
        {
            Debug.Log(Prefix + "Screen size bound");
        }

        // The minimum is 0 to 2, so detection yields only Low, Medium or High; for example, grades
        // 2, 1 and 2 give Medium.
        PerformanceLevel = (Performance)Mathf.Min(SystemMemoryLevel, VideoMemoryLevel, ScreenSizeLevel);

        // A reported count of 0 skips this override; with the default of 2, a single core forces
        // Low.
        if (ProcessorCores > 0 &&
            ProcessorCores < ProcessorCoresRecommended)
        {
            PerformanceLevel = Performance.Low;
        }

        if (!hasMutithreadedGPU)
        {
            PerformanceLevel = Performance.Low;
        }
    }

    private void SetQuality()
    {
        // Values outside 0 to 4 match no case and change nothing.
        switch (PerformanceLevel)
        {
            case Performance.Ultra:
                SetUltra();
                break;

            case Performance.VeryHigh:
                SetVeryHigh();
                break;

            case Performance.High:
                SetHigh();
                break;

            case Performance.Medium:
                SetMedium();
                break;

            case Performance.Low:
                SetLow();
                break;
        }
    }

    private void SetUltra()
    {
        Debug.Log(Prefix + "Ultra");

        PlayerDataManager.QualityLevel = (int)Performance.Ultra;
        // masterTextureLimit 0 keeps full-resolution textures, while Medium uses 1 (half) and Low
        // uses 2 (quarter).
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        isLimitSkinnedMeshes = false;
    }

    private void SetVeryHigh()
    {
        Debug.Log(Prefix + "Very high");

        PlayerDataManager.QualityLevel = (int)Performance.VeryHigh;
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        // Only this tier sets antiAliasing; the others keep whatever AA last set.
        QualitySettings.antiAliasing = 0;
        isLimitSkinnedMeshes = false;
    }

    private void SetHigh()
    {
        Debug.Log(Prefix + "High");

        PlayerDataManager.QualityLevel = (int)Performance.High;
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        isLimitSkinnedMeshes = false;
    }

    private void SetMedium()
    {
        Debug.Log(Prefix + "Medium");

        PlayerDataManager.QualityLevel = (int)Performance.Medium;
        QualitySettings.masterTextureLimit = 1;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        isLimitSkinnedMeshes = false;
    }

    private void SetLow()
    {
        Debug.Log(Prefix + "Low");

        PlayerDataManager.QualityLevel = (int)Performance.Low;
        QualitySettings.masterTextureLimit = 2;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        // Low is the only tier that raises this flag.
        isLimitSkinnedMeshes = true;
    }

    public void AA(bool isOn)
    {
        if (isOn)
        {
            // 4 selects four-sample MSAA; 0 turns multisampling off.
            QualitySettings.antiAliasing = 4;
        }
        else
        {
            QualitySettings.antiAliasing = 0;
        }
    }

    public void Bloom(bool isOn)
    {
        // The flag is stored even when no BloomOptimized is found; FindObjectOfType returns a
        // single active instance, so only that one is switched.
        isBloom = isOn;
        if (FindObjectOfType<BloomOptimized>() != null)
        {
            FindObjectOfType<BloomOptimized>().enabled = isOn;
        }
    }

    public void SSAO(bool isOn)
    {
        isSSAO = isOn;
        if (FindObjectOfType<ScreenSpaceAmbientOcclusion>() != null)
        {
            FindObjectOfType<ScreenSpaceAmbientOcclusion>().enabled = isOn;
        }
    }
}
