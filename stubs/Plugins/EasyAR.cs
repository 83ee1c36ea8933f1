// Stands in for the EasyAR SDK (AR builder, camera device, image tracker, AR camera, image targets); the camera "sees" ImageTrackerBaseBehaviour.MarkerInView.
using System.Collections.Generic;
using UnityEngine;

namespace EasyAR
{
    public enum StorageType
    {
        Absolute
    }

    public class Frame
    {
    }

    public class ARBuilder
    {
        static readonly ARBuilder instance = new ARBuilder();
        public readonly List<CameraDeviceBaseBehaviour> CameraDeviceBehaviours = new List<CameraDeviceBaseBehaviour>();
        public readonly List<ImageTrackerBaseBehaviour> ImageTrackerBehaviours = new List<ImageTrackerBaseBehaviour>();
        public readonly List<ARCameraBaseBehaviour> ARCameraBehaviours = new List<ARCameraBaseBehaviour>();

        // Behaviours destroyed without OnDestroy (e.g. an engine reset) are dropped here.
        public static ARBuilder Instance
        {
            get
            {
                instance.CameraDeviceBehaviours.RemoveAll(b => b == null);
                instance.ImageTrackerBehaviours.RemoveAll(b => b == null);
                instance.ARCameraBehaviours.RemoveAll(b => b == null);
                return instance;
            }
        }
    }

    public class CameraDeviceBaseBehaviour : MonoBehaviour
    {
        public enum DeviceType
        {
            Rear,
            Front,
            Both
        }

        public DeviceType CameraDeviceType { get; set; }
        public bool IsOpened { get; private set; }

        protected virtual void Awake()
        {
            ARBuilder.Instance.CameraDeviceBehaviours.Add(this);
        }

        protected virtual void OnDestroy()
        {
            ARBuilder.Instance.CameraDeviceBehaviours.Remove(this);
        }

        public void Close()
        {
            IsOpened = false;
            Debug.Log("[EasyAR] camera device closed");
        }

        /// <summary>
        /// Only sets IsOpened and logs. Unlike the EasyAR SDK, no device camera is opened, so no
        /// camera frames are produced.
        /// </summary>
        public void OpenAndStart()
        {
            IsOpened = true;
            Debug.Log("[EasyAR] camera device opened and started: " + CameraDeviceType);
        }
    }

    public class ARCameraBaseBehaviour : MonoBehaviour
    {
        public bool RenderReality { get; set; } = true;

        protected virtual void Awake()
        {
            ARBuilder.Instance.ARCameraBehaviours.Add(this);
        }

        protected virtual void OnDestroy()
        {
            ARBuilder.Instance.ARCameraBehaviours.Remove(this);
        }
    }

    public class RenderCameraBehaviour : MonoBehaviour
    {
    }

    public class ImageTrackerBaseBehaviour : MonoBehaviour
    {
        // Harness: the marker image (file name without folder and extension, or target Name) the camera sees; null = none.
        public static string MarkerInView;
        public bool IsTracking { get; private set; } = true;
        internal List<EasyImageTargetBehaviour> targets = new List<EasyImageTargetBehaviour>();

        protected virtual void Awake()
        {
            targets = new List<EasyImageTargetBehaviour>();
            ARBuilder.Instance.ImageTrackerBehaviours.Add(this);
        }

        protected virtual void OnDestroy()
        {
            ARBuilder.Instance.ImageTrackerBehaviours.Remove(this);
        }

        public void StartTrack()
        {
            IsTracking = true;
        }

        public void StopTrack()
        {
            IsTracking = false;
        }

        // The first running tracker drives the targets of all trackers, so only one target is found per frame.
        protected virtual void Update()
        {
            List<ImageTrackerBaseBehaviour> trackers = ARBuilder.Instance.ImageTrackerBehaviours;
            ImageTrackerBaseBehaviour first = trackers.Find(t => t.enabled && t.gameObject.activeInHierarchy);
            if (first != this)
            {
                return;
            }
            List<ARCameraBaseBehaviour> cams = ARBuilder.Instance.ARCameraBehaviours;
            Transform cam = cams.Count > 0 ? cams[0].transform : null;
            bool found = false;
            foreach (ImageTrackerBaseBehaviour tracker in trackers)
            {
                tracker.targets.RemoveAll(t => t == null);
                foreach (EasyImageTargetBehaviour target in tracker.targets)
                {
                    bool seen = !found && tracker.IsTracking && tracker.enabled && tracker.gameObject.activeInHierarchy && target.Sees(MarkerInView);
                    found |= seen;
                    // A found target is set 1.5 units ahead of the first AR camera, facing the way
                    // it faces. In the SDK, the pose is estimated from the camera image.
                    if (seen && cam != null)
                    {
                        target.transform.position = cam.position + cam.rotation * new Vector3(0f, 0f, 1.5f);
                        target.transform.rotation = cam.rotation;
                    }
                    if (target.gameObject.activeSelf != seen)
                    {
                        target.gameObject.SetActive(seen);
                    }
                }
            }
        }
    }

    public class EasyImageTargetBehaviour : MonoBehaviour
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public StorageType Storage { get; set; }
        ImageTrackerBaseBehaviour tracker;

        public bool Bind(ImageTrackerBaseBehaviour imageTracker)
        {
            if (tracker != null)
            {
                tracker.targets.Remove(this);
            }
            tracker = imageTracker;
            if (tracker == null)
            {
                return false;
            }
            tracker.targets.Add(this);
            gameObject.SetActive(false);
            return true;
        }

        /// <summary>
        /// Matches by name only: the image at Path is never read, whereas the EasyAR SDK loads that
        /// image as the target to track.
        /// </summary>
        internal bool Sees(string marker)
        {
            if (string.IsNullOrEmpty(marker))
            {
                return false;
            }
            string file = string.IsNullOrEmpty(Path) ? null : System.IO.Path.GetFileNameWithoutExtension(Path.Replace('\\', '/'));
            return marker == file || marker == Name;
        }

        protected virtual void OnDestroy()
        {
            if (tracker != null)
            {
                tracker.targets.Remove(this);
            }
        }
    }
}
