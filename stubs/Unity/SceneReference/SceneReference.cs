// Stand-in for Eflatun.SceneReference: a serializable reference to a scene. Asset files set the
// `scene` field to a scene name or an "Assets/....unity" path (the package keeps the scene's GUID
// there and looks the rest up in a generated map).
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Eflatun.SceneReference
{
    [Serializable]
    public class SceneReference
    {
        [SerializeField] private string scene;

        public string Name => System.IO.Path.GetFileNameWithoutExtension(this.scene);

        /// <summary>The path as the stand-in's scenes give it: Assets/Scenes/Name.unity unless a path was set.</summary>
        public string Path => this.scene.EndsWith(".unity", StringComparison.Ordinal) ? this.scene : "Assets/Scenes/" + this.Name + ".unity";

        /// <summary>A stable 32-digit hex id made from the path.</summary>
        public string Guid => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(this.Path))).ToLowerInvariant();

        /// <summary>The Addressables default address of a scene: its path.</summary>
        public string Address => this.Path;
    }
}
