/*
 * Shows a three-place score table of the player and up to two others, with stub entries in any
 * empty places. Init builds the entries, sorts them by score from highest down, and draws names,
 * scores and pictures. Entries with a picture URL request it from the avatar loader, and
 * OnAvatarLoaded later swaps the placeholder for the texture. The display arrays are indexed by
 * place and need at least three elements.
 */
using UnityEngine;
using System;

public class MiniTopController : MonoBehaviour
{
    public GameObject[] ScoreBackground;
    public TextMeshController[] FriendName;
    public TextMeshController[] FriendScore;
    public tk2dSprite[] PictureSprites;
    private MiniTopPersonData[] _persons;
    public Renderer[] PersonRenderer;
    private AvatarLoader _loader;
    private bool[] _avatarLoaded;

    public void Init(MiniTopPersonData player, MiniTopPersonData[] others = null) {
        FindAvatarLoader();
        _persons = new MiniTopPersonData[3];
        _persons[0] = new MiniTopPersonData();
        // The stub is filled first so that SpriteName, which Copy leaves alone, keeps the stub's
        // sprite.
        _persons[0].MakeDummy(0);
        _persons[0].Copy(player);
        _avatarLoaded = new bool[3];
        for (int i = 1; i < _persons.Length; i++) {
            _persons[i] = new MiniTopPersonData();
            _persons[i].MakeDummy(i);
            if (others != null) {
                // others[0] fills place 1 and others[1] fills place 2. Missing or null items keep
                // their stub, and any items beyond the second are ignored.
                if (((i - 1) >= 0) && ((i - 1) < others.Length) && others[i - 1] != null) {
                    _persons[i].Copy(others[i - 1]);
                }
            }
        }
        // After sorting, index 0 holds the top score, which is not necessarily the player.
        Array.Sort(_persons);
        RefreshGraphics();

    }

    private void RefreshGraphics() {
        for (int i = 0; i < _persons.Length; i++) {
            string name = _persons[i].Name;
            // Names longer than 20 characters are cut to their first 20.
            if (name.Length > 20) {
                name = _persons[i].Name.Substring(0, 20);
            }
            FriendName[i].Text = name;
            FriendName[i].Commit();

            FriendScore[i].Text = _persons[i].Score.ToString();
            FriendScore[i].Commit();
            if (string.IsNullOrEmpty(_persons[i].PictureUrl)) {
                if (!string.IsNullOrEmpty(_persons[i].SpriteName)) {
                    PictureSprites[i].SetSprite(_persons[i].SpriteName);
                }
            }
            else {
                PictureSprites[i].SetSprite("avatarDummy");
                _loader.LoadAvatar(_persons[i].PictureUrl, _persons[i].Id, true);
            }
        }
    }

    public void OnAvatarLoaded(LoadedAvatarData data) {
        if (data != null && data.Texture != null) {
            for (int i = 0; i < _persons.Length; i++) {
                // Every entry with a matching Id gets the texture, its sprite is hidden, and its
                // renderer is enabled.
                if (data.Id == _persons[i].Id) {
                    PictureSprites[i].gameObject.SetActive(false);
                    PersonRenderer[i].enabled = true;
                    PersonRenderer[i].material.mainTexture = data.Texture;
                    _avatarLoaded[i] = true;
                }
            }
        }
    }

    private void FindAvatarLoader() {
        if (_loader == null) {
            _loader = AppController.GetInstance().AvatarLoader;
        }
    }
}


public class MiniTopPersonData : IComparable
{
    public string Name;
    public int Score;
    public string PictureUrl;
    public string SpriteName;
    public string Id;

    public MiniTopPersonData() {
    }
    /// <summary>
    /// Sorts by descending score: for this.Score 1000 and another entry's 3000 it returns 2000, so
    /// this entry sorts after. Other types compare as equal, and Array.Sort is not stable, so
    /// entries with equal scores may swap places.
    /// </summary>
    public int CompareTo(object obj) {
        if (obj is MiniTopPersonData) {
            return (obj as MiniTopPersonData).Score - this.Score;
        }
        return 0;
    }

    /// <summary>
    /// Index 2 uses Constants.DUMMY2_SCORE, and every other index gets 3000.
    /// </summary>
    public void MakeDummy(int index) {
        switch (index) {
            case 0:
                Score = 3000;
                Name = LangManager.GetText(LangElement.StubName1);
                SpriteName = "avatarMermaid1";
                break;
            case 1:
                Score = 3000;
                Name = LangManager.GetText(LangElement.StubName2);
                SpriteName = "avatarMermaid2";
                break;
            case 2:
                Name = LangManager.GetText(LangElement.StubName1);
                SpriteName = "avatarMermaid3";
                Score = Constants.DUMMY2_SCORE;
                break;
            default:
                Score = 3000;
                Name = LangManager.GetText(LangElement.StubName1);
                SpriteName = "avatarMermaid1";
                break;

        }
    }

    public void Copy(MiniTopPersonData input) {
        Name = input.Name;
        Score = input.Score;
        PictureUrl = input.PictureUrl;
        Id = input.Id;
    }


}
