/*
 * Registers an image-tracking target with the native ZalraVik plugin and places attached content
 * on it each frame. Load builds a config string from the data-set and data names, first copying
 * the three data files out of streaming assets when that folder is URL-based, then adds the target
 * and reads its physical size. LateUpdate polls the plugin for the pose and turns it into
 * transformationMatrix, either from tracking or from a synthetic full-screen pose. TargetID is the
 * shared state: -1 means no target, and Load and Unload switch it.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZalraVikTarget : MonoBehaviour
{
    [NonSerialized]
    private int TargetID;

    public string NFTDataSetName = "";

    public string NFTDataName = "";
    public int NFTDataSetId = 0;
    public int NFTDataId = 0;

    //NFT检测区域宽高
    public float NFTPixelWidth;
    public float NFTPixelHeight;

    //实际物理宽高和检测区域宽高的比例，加载目标后自动计算
    public float NFTShowRatio;

    //实际物理宽高，加载目标后获取
    [NonSerialized]
    public float NFTWidth;

    [NonSerialized]
    public float NFTHeight;

    /// <summary>
    /// Every one of these extensions must be copied to the cache before a non-cloud target can load
    /// from a URL-based streaming-assets path.
    /// </summary>
    private readonly string[] NFTDataExts = {"bytes", "fset3", "iset"};

    /// <summary>
    /// The last tracking scale. The NFTScale setter forwards it to the plugin, and Load re-applies
    /// it to each newly added target.
    /// </summary>
    private float currentNFTScale;

    private bool visible;

    private Matrix4x4 transformationMatrix;

    private ZalraVikBaseObjectMonoBehaviour objectMono;

    private ZalraVikEngine _zalravikEngine;

    private bool playFullScreen = false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Awake()
    {
        TargetID = -1;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
        objectMono = GetComponent<ZalraVikBaseObjectMonoBehaviour>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    bool unpackStreamingAssetToCacheDir(string basename)
    {
        bool result = true;
        string cacheDirPath = Application.temporaryCachePath + "/ZalraVik/" + NFTDataSetName;
        string assetDirPath = Application.streamingAssetsPath + "/ZalraVik/" + NFTDataSetName;
        if (!Directory.Exists(cacheDirPath))
            Directory.CreateDirectory(cacheDirPath);
        // An existing cached file is kept as is. The method then returns true without reading the
        // asset again.
        if (!File.Exists(Path.Combine(cacheDirPath, basename)))
        {
            string assetPath = Path.Combine(assetDirPath, basename);
            WWW www = new WWW(assetPath);
            // Blocks the calling frame until the request completes, so the file exists before Load
            // builds its config.
            while (!www.isDone)
            {}
            if (!string.IsNullOrEmpty(www.error))
                result = false;
            else
                File.WriteAllBytes(Path.Combine(cacheDirPath, basename), www.bytes);
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Load(bool isCloud)
    {
        // A target that is already loaded is left alone, so repeated calls never add a second copy
        // to the plugin.
        if (TargetID != -1)
            return;

        if (!ZalraVikPlugin.inited)
            return;

        string baseDir = Application.streamingAssetsPath;
        string cfg = "";

        // A path containing "://" is a URL that plain file APIs can't read, so files are served
        // from temporaryCachePath instead.
        if (baseDir.Contains("://"))
        {
            baseDir = Application.temporaryCachePath;

            if (!isCloud)
            {
                string[] exts = NFTDataExts;
                int idx = 0;

                string filename, ext;
                while (idx < exts.Length)
                {
                    ext = exts[idx];

                    filename = NFTDataName + "." + ext;
                    if (!unpackStreamingAssetToCacheDir(filename))
                    {
                        // An empty baseDir makes the check below fail, so one missing file aborts
                        // the whole load.
                        baseDir = "";
                        break;
                    }

                    idx++;
                }
            }
        }

        // Both names must be set even for cloud targets, because the cloud path below is only
        // built inside this branch.
        if (!string.IsNullOrEmpty(baseDir) && !string.IsNullOrEmpty(NFTDataName) && !string.IsNullOrEmpty(NFTDataSetName))
        {
            cfg = "nft;" + Path.Combine(baseDir + "/ZalraVik/" + NFTDataSetName, NFTDataName);
            if (isCloud)
            {
                // Cloud targets replace the local config and resolve the name under the cloud
                // resource folder.
                cfg = "nft;" + Path.Combine(ZalraVikFileUtil.getCloudResourcePath() + "/ZalraVikCloud", NFTDataName);
            }
            LogUtil.Log("cfg: " + cfg);
        }

        if (string.IsNullOrEmpty(cfg))
        {
            LogUtil.Log("ZalraVikTarget === no file : " + NFTDataName);
            return;
        }

        TargetID = ZalraVikPlugin.zalravikAddTarget(cfg);

        if (TargetID == -1)
        {
            LogUtil.Log("ZalraVikTarget === load target on Error : " + cfg);
            return;
        }

        // Pushes the stored scale to the new handle through the setter.
        NFTScale = currentNFTScale;

        // print NFT size
        int imageSizeX, imageSizeY;
        ZalraVikPlugin.zalravikGetTargetPatternInfo(TargetID, 0, null, out NFTWidth, out NFTHeight, out imageSizeX, out imageSizeY);

        // Physical width per detection-area pixel. For example, NFTWidth 200 and NFTPixelWidth 100
        // give a ratio of 2, which later scales the content.
        NFTShowRatio = NFTWidth / NFTPixelWidth;

        LogUtil.Log("ZalraVikTarget === load target complete: " + cfg);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    ZalraVikEngine gethiarEngine()
    {
        if (_zalravikEngine == null)
        {
            _zalravikEngine = FindObjectOfType<ZalraVikEngine>();
        }
        return _zalravikEngine;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void LateUpdate()
    {
        float[] matrixRawArray = new float[16];

        // Without a handle or an initialised plugin the target is hidden and ObjectLateUpdate is
        // skipped. transformationMatrix keeps its last value.
        if (TargetID == -1 || !ZalraVikPlugin.inited)
        {
            visible = false;
            return;
        }

        if (Application.isPlaying)
        {
            visible = ZalraVikPlugin.zalravikGetTargetTransformation(TargetID, matrixRawArray);

            // Turning recognition off on the engine hides the target even while the plugin still
            // reports a pose.
            if (!gethiarEngine().recognition)
            {
                visible = false;
            }
            if (visible)
            {
                updateMatrix(matrixRawArray);
            }
        }

        // Runs after the matrix update, so the attached object sees this frame's pose.
        if (objectMono)
        {
            objectMono.ObjectLateUpdate();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void updateMatrix(float[] matrixRawArray)
    {
        Matrix4x4 matrix;

        // Full-screen mode ignores the tracked pose and uses a pose built by setIdentifyPose,
        // rotated 270° about Z and X.
        if(playFullScreen)
        {
            matrix = MathFunctions.MatrixFromFloatArray(setIdentifyPose(1));
            transformationMatrix = MathFunctions.LHMatrixFromRHMatrix(matrix);

            Matrix4x4 initScale = Matrix4x4.Scale(Vector3.one * NFTShowRatio);
            Quaternion q1 = Quaternion.AngleAxis(270, Vector3.forward);
            Quaternion q2 = Quaternion.AngleAxis(270, Vector3.right);
            Quaternion q = q1 * q2;
            Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
            transformationMatrix = transformationMatrix * rotationMatrix * initScale;
        }
        else
        {
            matrix = MathFunctions.MatrixFromFloatArray(matrixRawArray);
            transformationMatrix = MathFunctions.LHMatrixFromRHMatrix(matrix);

            Matrix4x4 initScale = Matrix4x4.Scale(Vector3.one * NFTShowRatio);
            Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(Vector3.right * 270), Vector3.one);

            // Shifts by half the physical width and height. The matrix product applies scale
            // first, then this offset, then the 270° X rotation, then the tracked pose.
            Vector3 pos = new Vector3(NFTWidth * 0.5f, 0, NFTHeight * 0.5f);
            Matrix4x4 offsetMatrix = Matrix4x4.TRS(pos, Quaternion.identity, Vector3.one);
            transformationMatrix = transformationMatrix * rotationMatrix * offsetMatrix * initScale;
        }
    }

    public bool PlayFullScreen
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return this.playFullScreen; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { this.playFullScreen = value; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float[] setIdentifyPose(float factor)
    {
        float[] ret = new float[16];
        float pose = 10.0f;

        float[] proj = MathFunctions.FloatArrayFormMatirx(ZalraVikEngine.projectMatrix);
        // For example, with |originProjectMatrix[5]| = 2, scaleX = 10 * 2 / 2 = 10. With NFTWidth
        // 200 and factor 1, xscale = 10 * 200 / 10 = 200.
        float scaleX = pose * 2.0f / System.Math.Abs(ZalraVikEngine.originProjectMatrix[5]);
        float xscale = pose * NFTWidth / scaleX / factor;
        // Cramer's rule. txt and tyt solve proj[0]·a + proj[4]·b + proj[8]·s + proj[12] = 0 and
        // proj[1]·a + proj[5]·b + proj[9]·s + proj[13] = 0, with s = xscale, a = tyt and b = txt.
        float det = proj[0] * proj[5] - proj[4] * proj[1];
        float txt = (proj[1] * proj[8] * xscale + proj[1] * proj[12] - proj[0] * proj[9] * xscale - proj[0] * proj[13]) / det;
        float tyt = (proj[4] * proj[9] * xscale + proj[4] * proj[13] - proj[5] * proj[8] * xscale - proj[5] * proj[12]) / det;

        // The upper 3×3 swaps x and y with one sign flip and keeps z. The negated solution and
        // depth fill elements 12–14.
        ret[0] = 0; ret[1] = 1; ret[2] = 0; ret[3] = 0;
        ret[4] = -1; ret[5] = 0; ret[6] = 0; ret[7] = 0;
        ret[8] = 0; ret[9] = 0; ret[10] = 1; ret[11] = 0;
        ret[12] = -tyt; ret[13] = -txt; ret[14] = -xscale; ret[15] = 1;

        return ret;
    }

    /**
     * Unload the TheTarget
     */

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Unload()
    {
        if (TargetID == -1)
            return;

        // TargetID is cleared even when the plugin is no longer initialised, so a later Load can
        // add the target again.
        if (ZalraVikPlugin.inited)
            ZalraVikPlugin.zalravikRemoveTarget(TargetID);

        TargetID = -1;
    }

    /**
     * The transformation matrix of the target in world coordinates.
     */

    public Matrix4x4 TransformationMatrix
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return this.transformationMatrix; }
    }

    /**
     * Is the target visible in the current frame.
     */

    public bool Visible
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return this.visible; }
    }

    /** NFT Tracking Scale **/

    private float NFTScale
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return this.currentNFTScale; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            this.currentNFTScale = value;
            // The option id 7 is passed through unchanged, using whatever TargetID currently
            // holds.
            ZalraVikPlugin.zalravikSetTargetOptionFloat(TargetID, 7, value);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool RemoveBgImg()
    {
        // Removes this GameObject's mesh components. Destroy takes effect at the end of the frame,
        // and the method returns true whether or not either component existed.
        MeshFilter mf = GetComponent<MeshFilter>();

        if (mf != null)
        {
            Destroy(mf);
        }

        MeshRenderer mr = GetComponent<MeshRenderer>();

        if (mr != null)
        {
            Destroy(mr);
        }
        
        return true;
    }
}
