// Stands in for Unity's UI, Video and SceneManagement modules and for TextMesh Pro: only the
// members that the game's scripts call, plus Invoke for the host's clicks.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick { get; } = new();

        public class ButtonClickedEvent
        {
            private Action listeners;

            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }

    public class RawImage : Behaviour
    {
        public Color color = Color.white;
        public Texture texture;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }

        /// <summary>Nothing is decoded: the video's texture is a blank one.</summary>
        public void Prepare()
        {
            texture = new Texture();
            isPrepared = true;
        }

        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(int buildIndex);

    public static class SceneManager
    {
        /// <summary>The scene is replaced at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;

        public static Scene GetActiveScene() => new(Engine.activeScene);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
    }
}
