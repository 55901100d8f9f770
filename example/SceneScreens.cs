using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class Scene
{
    private static Onboarding BuildOnboarding()
    {
        GameObject go = Screen("Onboarding", Canvas);
        Onboarding onboarding = Add<Onboarding>(go);
        VideoPlayer player = Add<VideoPlayer>(go);
        player.targetTexture = new RenderTexture(1280, 720);
        Set(onboarding, "_videoPlayer", player);
        var clips = new VideoClip[5];
        for (int i = 0; i < clips.Length; i++)
            clips[i] = new VideoClip("Video" + i, 3);
        Set(onboarding, "_clips", clips);
        Set(onboarding, "_playSprite", Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero));
        Set(onboarding, "_pauseSprite", Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero));
        Set(onboarding, "_playPauseButtonImage", Button(go.transform, "PlayPause", null, onboarding, "PlayPause").GetComponent<Image>());
        Set(onboarding, "_goButtonText", Button(go.transform, "Go", null, onboarding, "Hide").GetComponentInChildren<TMPro.TextMeshProUGUI>());
        return onboarding;
    }

    private static DecisionTreesScreen BuildDecisionTrees()
    {
        GameObject go = Screen("DecisionTrees", Canvas);
        return Add<DecisionTreesScreen>(go);
    }

    private static AdditionalContentScreen BuildAdditionalContent()
    {
        GameObject go = Screen("AdditionalContent", Canvas);
        return Add<AdditionalContentScreen>(go);
    }

    private static void BuildSamples()
    {
    }
}
