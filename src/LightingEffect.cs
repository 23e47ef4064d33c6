/*
 * Draws a lightning bolt from four meshes rebuilt every frame: two wavy side beams, a straight
 * main beam and a wider back strip, all mapped from one 512-pixel atlas. Play starts a run. Each
 * Update grows the length and wave angle at Speed, fades alpha in over the first two thirds of
 * Length and out after, and rebuilds the meshes. At full Length the state resets, and outside
 * TestMode the renderers are hidden until the next Play.
 */
using UnityEngine;

public class LightingEffect : MonoBehaviour {
    public MeshFilter LeftBeam;
    public MeshFilter RightBeam;
    public MeshFilter MainBeam;
    public MeshFilter Back;
    public MeshRenderer Rnderer;

    public float MaxAngle = 360f;
    public float Length = 100f;
    public float Witdh = 30f;
    public float Amp = 30;
    public float Speed = 50f;
    public float Attenuation;
    public float AttenuationSize;
    private float dX;

    private float _realLength;
    private float _realAngle;
    private float _factor;

    public bool TestMode;

    private Vector2 _offset;
    private Vector2 _end;

    private Vector2 _mainBeamOffset;
    private Vector2 _mainBeamEnd;

    private Vector2 _backBeamOffset;
    private Vector2 _backBeamEnd;

    private float[] _distrotion;

    private bool _isPlayed;

    private Renderer[] _renderers;
    private Color _currentColor;
    private Color _defaultColor;

    private float _colorSpeed;

    private float _addX;

    private tk2dSpriteAnimator RightBeamtk2d;

    void Start(){
        // Converts atlas pixels to UV coordinates. For example, the side-beam offset (61, 252)
        // becomes about (0.119, 0.492), and its rectangle ends 37 pixels right and 37 pixels down.
        _factor = 1.0f / 512.0f;
        _offset = new Vector2(61, 252) * _factor;
        _end = _offset + new Vector2(37, -37) * _factor;

        _mainBeamOffset = new Vector2(28, 256) * _factor;
        _mainBeamEnd = _mainBeamOffset + new Vector2(35, -40) * _factor;

        _backBeamOffset = new Vector2(0, 906) * _factor;
        _backBeamEnd = _backBeamOffset + new Vector2(13, -32) * _factor;

        _distrotion = new float[32];
        RandomizeDistrotion();
        dX = _realLength / 64.0f;

        // Each filter gets a fresh mesh, which the Refresh methods overwrite every frame.
        LeftBeam.mesh = new Mesh();
        RightBeam.mesh = new Mesh();
        MainBeam.mesh = new Mesh();
        Back.mesh = new Mesh();

        _renderers = new Renderer[4];
        _renderers[0] = LeftBeam.renderer;
        _renderers[1] = RightBeam.renderer;
        _renderers[2] = MainBeam.renderer;
        _renderers[3] = Back.renderer;

        _defaultColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        // With Speed 50 and Length 100, the length grows 50 per second and a run lasts 2 s. Alpha
        // rises by 1.5 per second for about 1.33 s, reaching 2.0, then falls by 2.5 per second for
        // about 0.67 s, ending near 0.33.
        _colorSpeed = Speed / Length;
        _currentColor = _defaultColor;

        // Outside TestMode the renderers stay hidden until Play. In TestMode the effect starts at
        // once and loops.
        if (TestMode == false) {
            EnableRenderers(false);
        } else {
            _isPlayed = true;
        }

        RightBeamtk2d = GetComponent<tk2dSpriteAnimator>();
    }

    void RandomizeDistrotion(){
        for (int i = 0; i < _distrotion.Length; i += 2) {
            if (i != 0) {
                float val = Random.Range(-Amp / 4.0f, Amp / 4.0f);
                _distrotion[i] = val;
                _distrotion[i + 1] = val;
            }
        }
    }

    void Update(){
        if (_isPlayed) {
            if (_realLength < Length) {
                _realLength += Time.deltaTime * Speed;
                _realAngle += Time.deltaTime * Speed * 2;
                if (_realLength < Length * 2.0f / 3.0f) {
                    _currentColor += new Color(0, 0, 0, Time.deltaTime * _colorSpeed * 3.0f);
                } else {
                    _currentColor -= new Color(0, 0, 0, Time.deltaTime * _colorSpeed * 5.0f);
                }
            } else {
                _realLength = 0;
                _realAngle = 0;
                RandomizeDistrotion();
                _currentColor = _defaultColor;
                _addX = 0;
                if (TestMode == false) {
                    _isPlayed = false;
                    GetComponent<MeshRenderer>().enabled = false;
                    EnableRenderers(false);
                }
            }
            // Vertices come in pairs sharing an x of i * dX for even i. The last pair therefore
            // sits at 62/64 of _realLength; with Length 100, that is 96.9.
            dX = _realLength / 64;
            RefreshBeam(LeftBeam.mesh, false);
            RefreshBeam(RightBeam.mesh, true);
            RefreshMainBeam(MainBeam.mesh);
            RefreshBackBeam(Back.mesh);
        }
    }

    /// <summary>
    /// Builds a 32-pair triangle strip along x. Each pair sits at the sine offset, plus or minus
    /// half the width. The width shrinks linearly with i by AttenuationSize and is clamped at 0;
    /// for example, Witdh 30 with AttenuationSize 1 gives 15 at i = 32. The right beam starts at
    /// 270 degrees instead of 90, so its wave is the left wave negated.
    /// </summary>
    private void RefreshBeam(Mesh mesh, bool right){
        Vector3[] verticies = new Vector3[64];
        Vector2[] uv = new Vector2[verticies.Length];
        Color[] colors = new Color[64];

        int halfLenth = verticies.Length - 2;

        // (64 / 2 - 1) * 6 = 186 indices, which is 62 triangles.
        int[] triangles = new int[(verticies.Length / 2 - 1) * 6];

        float startAngle = 90;
        if (right) {
            startAngle = 270;
        }

        for (int i = 0; i < verticies.Length; i++) {
            float newWidth = Witdh * (verticies.Length - i * AttenuationSize) / verticies.Length;
            if (newWidth < 0) {
                newWidth = 0;
            }
            if (i % 2 == 0) {
                verticies[i] = new Vector3(i * dX + _addX, GetAmp(i + _addX, halfLenth, startAngle) - newWidth / 2.0f, 0);
                uv[i] = new Vector2(_offset.x, _end.y);
            } else {
                verticies[i] = new Vector3((i - 1) * dX + _addX, GetAmp(i - 1 + _addX, halfLenth, startAngle) + newWidth / 2.0f, 0);
                uv[i] = new Vector2(_end.x, _offset.y);
            }
            colors[i] = _currentColor;
        }

        // With i stepping by 3, index runs from 0 to 61 and the parity of i alternates. Every
        // other triangle is reversed, for example (0,1,2) then (3,2,1), so the whole strip keeps
        // one winding.
        for (int i = 0; i < triangles.Length; i += 3) {
            int index = i / 3;
            if (i % 2 == 0) {
                triangles[i] = index;
                triangles[i + 1] = index + 1;
                triangles[i + 2] = index + 2;
            } else {
                triangles[i] = index + 2;
                triangles[i + 1] = index + 1;
                triangles[i + 2] = index;
            }
        }

        // Vertices are assigned before triangles, because Unity rejects triangle indices beyond
        // the current vertex count.
        mesh.vertices = verticies;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.colors = colors;
    }

    /// <summary>
    /// Builds a quad Amp wide from x = 0 to _realLength. The start edge has full alpha and the far
    /// edge half, and the two triangles share the edge between vertices 1 and 2.
    /// </summary>
    private void RefreshMainBeam(Mesh mesh) {
        float currentWidth = Amp;
        Color[] colors = new Color[4] { _currentColor, _currentColor, new Color(1.0f, 1.0f, 1.0f, _currentColor.a / 2.0f), new Color(1.0f, 1.0f, 1.0f, _currentColor.a / 2.0f) };
        Vector3[] verticies = new Vector3[4] { new Vector3(0, -currentWidth / 2.0f, 0),
            new Vector3(0, currentWidth / 2.0f, 0),
            new Vector3(_realLength, -currentWidth / 2.0f, 0),
            new Vector3(_realLength, currentWidth / 2.0f, 0) };
        Vector2[] uv = new Vector2[4] {_mainBeamOffset,
            new Vector2(_mainBeamOffset.x, _mainBeamEnd.y),
            new Vector2(_mainBeamEnd.x, _mainBeamOffset.y),
            _mainBeamEnd};
        int[] triangles = new int[6] { 0, 1, 2, 3, 2, 1 };

        mesh.vertices = verticies;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.colors = colors;
        mesh.RecalculateNormals();
    }

    /// <summary>
    /// The same quad as the main beam, but twice as wide and mapped to the back strip's atlas
    /// rectangle.
    /// </summary>
    private void RefreshBackBeam(Mesh mesh) {
        float currentWidth = Amp * 2;
        Color[] colors = new Color[4] { _currentColor, _currentColor, new Color(1.0f, 1.0f, 1.0f, _currentColor.a / 2.0f), new Color(1.0f, 1.0f, 1.0f, _currentColor.a / 2.0f) };
        Vector3[] verticies = new Vector3[4] { new Vector3(0, -currentWidth / 2.0f, 0),
            new Vector3(0, currentWidth / 2.0f, 0),
            new Vector3(_realLength, -currentWidth / 2.0f, 0),
            new Vector3(_realLength, currentWidth / 2.0f, 0) };
        Vector2[] uv = new Vector2[4] {_backBeamOffset,
            new Vector2(_backBeamOffset.x, _backBeamEnd.y),
            new Vector2(_backBeamEnd.x, _backBeamOffset.y),
            _backBeamEnd};
        int[] triangles = new int[6] { 0, 1, 2, 3, 2, 1 };

        mesh.vertices = verticies;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.colors = colors;
        mesh.RecalculateNormals();
    }

    /// <summary>
    /// Each step adds _realAngle / segments degrees, so 62 steps cover the whole _realAngle. The
    /// amplitude fades by k, clamped at 0. For example, with _realAngle 180, i 62, start angle 90
    /// and Attenuation 0.5: sin(270 degrees) * Amp 30 * 0.5 gives -15.
    /// </summary>
    float GetAmp(float i, int segments, float startAngle){
        float dA = _realAngle / segments;
        float k = (segments - i * Attenuation) / segments;
        if(k < 0){
            k = 0;
        }
        float result = Mathf.Sin(Mathf.Deg2Rad * (i * dA + startAngle)) * Amp * k;
        return result;
    }

    public void Play(){
        // Calls made while the effect is playing are ignored. Fresh meshes replace the last run's,
        // and the beams hidden at its end are shown again.
        if (_isPlayed == false) {
            _isPlayed = true;
            Destroy(LeftBeam.mesh);
            Destroy(RightBeam.mesh);
            Destroy(MainBeam.mesh);
            Destroy(Back.mesh);
            LeftBeam.mesh = new Mesh();
            RightBeam.mesh = new Mesh();
            MainBeam.mesh = new Mesh();
            Back.mesh = new Mesh();
            GetComponent<MeshRenderer>().enabled = true;
            EnableRenderers(true);
            // Plays the "LightHorizontal" clip on this object's sprite animator on every run.
            RightBeamtk2d.Play("LightHorizontal");
            _currentColor = _defaultColor;
        }
    }

    /// <summary>
    /// Toggles only the four beam renderers. The object's own MeshRenderer is switched separately
    /// in Play and Update.
    /// </summary>
    private void EnableRenderers(bool enabled) {
        for(int i = 0; i < _renderers.Length; i++) {
            _renderers[i].enabled = enabled;
        }
    }
}
