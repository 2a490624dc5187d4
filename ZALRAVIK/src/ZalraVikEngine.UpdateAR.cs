using System.Runtime.CompilerServices;
using UnityEngine;

public partial class ZalraVikEngine
{
    /// <summary>
    /// Called every frame while playing. Once the plugin reports the camera open after StartAR, the
    /// scene is configured for it one time (size, projection, direction, cameras, background,
    /// viewports); then each frame the camera frame goes to the background texture and, while cloud
    /// recognition is on and no target is recognized, the small frame to the cloud.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateAR()
    {
        if (!_running)
        {
            return;
        }

        if (!_sceneConfigForCamera)
        {
            if (!ZalraVikPlugin.zalravikIsOpen())
            {
                if (!_sceneConfigForCameraWaitingMessageLogged)
                {
                    LogUtil.Log(TAG + " == UpdateAR: waiting for the camera");
                    _sceneConfigForCameraWaitingMessageLogged = true;
                }
                return;
            }

            if (!ZalraVikPlugin.zalravikGetCameraParams(out _cameraWidth, out _cameraHeight))
            {
                return;
            }

            originProjectMatrix = new float[16];
            ZalraVikPlugin.zalravikGetProjectMatrix(originProjectMatrix);

            // The flips are worked out once; setBackgroundMirror and resetCameraDirection toggle
            // them before each restart.
            if (!_directionConfigCamera)
            {
                configDirection();
                _directionConfigCamera = true;
            }

            // The content is rotated and flipped the same way as the background.
            _cameraProjectionMatrix = MathFunctions.MatrixFromFloatArray(originProjectMatrix);
            if (ContentRotate90)
                _cameraProjectionMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(90f, Vector3.back), Vector3.one) * _cameraProjectionMatrix;
            if (ContentFlipV)
                _cameraProjectionMatrix = Matrix4x4.Scale(new Vector3(1f, -1f, 1f)) * _cameraProjectionMatrix;
            if (ContentFlipH)
                _cameraProjectionMatrix = Matrix4x4.Scale(new Vector3(-1f, 1f, 1f)) * _cameraProjectionMatrix;
            projectMatrix = _cameraProjectionMatrix;

            LogUtil.Log(TAG + " == UpdateAR: camera " + _cameraWidth + "x" + _cameraHeight);

            // The foreground cameras decide CameraBackground, which the background objects read.
            ConfigureForegroundCameras();
            // pauseAR keeps the background, so a resume reuses it; StopAR destroys it.
            if (_cameraBgMesh == null)
            {
                _cameraBgMesh = CreateCameraBackgroundMesh(0, _cameraWidth, _cameraHeight, backgroundLayer, out _cameraColorArray, out _cameraColor32Array, out _cameraTexture, out _cameraMaterial);
                _cameraBg = CreateCameraBackground("camera background", backgroundLayer, out _cameraBackground);
                if (useSpliteScreen)
                    m_rightCameraBgObj = CreateCameraBackground("right camera background", backgroundLayer, out m_rightCameraBackGround);
            }
            ConfigureViewports();

            _sceneConfigForCamera = true;
        }

        UpdateTexture();
        // A drawn background has no pixel buffer: the plugin writes the frame into its texture.
        if (_cameraTexture != null && _cameraColor32Array == null && _cameraColorArray == null)
            ZalraVikPlugin.zalravikUpdateFrameGL(_cameraTexture.GetNativeTextureID());

        if (useCloudRecognition && !isReco)
        {
            cloudReco.update(_smallCameraTexture);
        }
    }
}
