// Stand-in for the Unity prefabs (Resources and the mode bundles): plain templates with the names, components and
// inspector fields that the scripts look up.
using System;
using System.Collections.Generic;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Prefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/EasyAR_Startup", BuildEasyAR);
            foreach (string name in Enum.GetNames(typeof(AppConst.ImageTargetName)))
            {
                string marker = name;
                Resources.RegisterPrefab("Prefabs/ImageTargets/" + marker, () => BuildTarget(marker));
            }
            Resources.RegisterPrefab("ui/Button_Mode", () =>
            {
                var button = Scenes.Ui("Button_Mode", null, typeof(Image), typeof(Button), typeof(ModeData));
                ((RectTransform)button.transform).sizeDelta = new Vector2(100f, 100f);
                Scenes.Hidden(Scenes.Ui("Comingsoon", button, typeof(Image)));
                Scenes.Hidden(Scenes.Ui("Download", button, typeof(Image)));
                return button;
            });
            Resources.RegisterPrefab("mode0", () => BuildMode("mode0", true, "france", 0f, 0f, -0.5f, 0.3f, "china", 0.45f, 0.2f, -0.2f, 0.3f));
            Resources.RegisterPrefab("mode1", () => BuildMode("mode1", false, "tower", 0f, 0f, -0.5f, 0.3f, "wall", -0.45f, 0.2f, -0.2f, 0.3f));
            Resources.RegisterPrefab("mode3", () => BuildMode("mode3", false, "sun", 0f, 0f, 0f, 0.5f, "mercury", 0.5f, 0f, 0f, 0.2f, "venus", 0.8f, 0f, 0f, 0.2f,
                "earth", 1.1f, 0f, 0f, 0.2f, "mars", 1.4f, 0f, 0f, 0.2f, "jupiter", 1.9f, 0f, 0f, 0.2f));
            Resources.RegisterPrefab("mode5", () => BuildMode("mode5", false, "earth", 0f, 0f, 0f, 0.75f, "moon", 1f, 0f, 0f, 0.3f));
        }

        private static GameObject Child(string name, GameObject parent, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = position;
            return go;
        }

        private static GameObject BuildEasyAR()
        {
            var root = new GameObject("EasyAR_Startup");
            Child("CameraDevice", root, Vector3.zero).AddComponent<CameraDeviceBaseBehaviour>();
            Child("ImageTracker", root, Vector3.zero).AddComponent<ImageTrackerBaseBehaviour>();
            var arCamera = Child("ARCamera", root, new Vector3(0f, 0f, -3f));
            arCamera.tag = "MainCamera";
            arCamera.AddComponent<Camera>();
            arCamera.AddComponent<ARCameraBaseBehaviour>();
            var renderCamera = Child("RenderCamera", arCamera, Vector3.zero);
            renderCamera.AddComponent<Camera>();
            renderCamera.AddComponent<RenderCameraBehaviour>();
            Scenes.Ui("ScanEdge", renderCamera, typeof(Image));
            return root;
        }

        // A marker of the printed globe: "ImageTarget_up30" stands at longitude 30 in the upper row.
        private static GameObject BuildTarget(string marker)
        {
            var root = new GameObject(marker);
            root.transform.localScale = Vector3.one * 0.5f;
            var data = root.AddComponent<TargetData>();
            string place = marker.Substring(marker.IndexOf('_') + 1);
            int digits = place.IndexOfAny("0123456789".ToCharArray());
            data.longitude = float.Parse(place.Substring(digits));
            data.latitude = place.StartsWith("up") ? 45f : place.StartsWith("down") ? -45f : 0f;
            root.AddComponent<EasyImageTargetBehaviour>();
            Child("Globe", root, Vector3.zero);
            return root;
        }

        // A mode model, hidden until a marker is seen: Sphere01 holds the tappable objects (with their colliders, as the
        // objects stay inactive until then), each with the asset paths of its texts and sounds in the mode's data
        // folder. Each object is given as its name, local position x, y, z and scale.
        private static GameObject BuildMode(string mode, bool country, params object[] objects)
        {
            var root = Scenes.Hidden(new GameObject(mode));
            var sphere = Child("Sphere01", root, Vector3.zero);
            string folder = "Assets/earth/" + mode + "_data/";
            for (int i = 0; i < objects.Length; i += 5)
            {
                string name = (string)objects[i];
                var item = Child(name, sphere, new Vector3((float)objects[i + 1], (float)objects[i + 2], (float)objects[i + 3]));
                item.transform.localScale = Vector3.one * (float)objects[i + 4];
                item.AddComponent<MeshRenderer>();
                item.AddComponent<BoxCollider>();
                var data = item.AddComponent<EarthDataPath>();
                data.descriptionPath = new List<string> { folder + "text/" + name + ".txt" };
                data.audioPath = new List<string> { folder + "audio/" + name + "_1.mp3" };
                if (country)
                {
                    data.descriptionPath.Add(folder + "text/" + name + "_2.txt");
                    data.audioPath.Add(folder + "audio/" + name + "_2.mp3");
                }
                data.flagPath = country ? folder + "flag/" + name + ".png" : string.Empty;
                data.signAudioPath = folder + "audio/" + name + "_name.mp3";
                data.soundAudioPath = folder + "audio/" + name + "_sound.mp3";
            }
            return root;
        }
    }
}
