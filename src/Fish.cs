/*
 * A fish is the main colored piece. Its sprite name is built from its color and its super type,
 * and overlays (package, star, aquarium, conch, oil, echinus counter) each keep their own state
 * with a matching refresh method. Direct damage runs a coroutine that reports to the task
 * controller, plays effects and only then calls the destroyer back. Damage to a neighbour peels
 * one oil or conch layer instead. The aquarium, conch and oil layers block both selection and
 * back-field damage.
 */
using UnityEngine;
using System.Collections;

public class Fish : SelectableItem
{
	private const float SCALE_SPEED = 0.7f;
    public FigureType _superType;
	public tk2dSpriteAnimator SpriteSuperIndicatior;

	public GameObject Package;

	public GameObject AquariumGraphics1;
	public GameObject AquariumGraphics2;
	public tk2dSprite ConchGraphics;
    public GameObject OilGraphics;

	public TextMesh EchinusText;
	public TextMesh EchinusTextShadow;
	
	int _echinusSteps = -1;

	bool _isInPackage;

	int _aquariumLevel;

    int _conchLevel;

    bool _isInOil;

    bool _isOnStar;

    [SerializeField]
    GameObject starIndication;

    [SerializeField]
    Vector3[] starIndictaionPositions;

    bool _isSizeGrow = true;
	
	private bool _isAnimateCross;

	/// <summary>
	/// Static, so it is shared by all fish: when several super fish explode together, only the
	/// first plays the explosion sound until its 0.5 s wait ends.
	/// </summary>
	static bool _isExplosiveSoundPlayed = false;

	#region MAIN

	public override void Damage(TilesDestroyer destroyer)
	{
		_currentDestroyer = destroyer;
		StartCoroutine(PerformDamage(false));
	}

	public override void DamageAsNearItem(TilesDestroyer destroyer)
	{
		// The coroutine reads _currentDestroyer only after its 0.3 s wait, so assigning it after
		// the start still reaches the callback.
		StartCoroutine(PerformNearDamage());
		_currentDestroyer = destroyer;
	}

	public override void DamageAsCenter(TilesDestroyer destroyer)
	{
		_currentDestroyer = destroyer;
		StartCoroutine(PerformDamage(true));
	}

	public void ChangeSuperType(FigureType type)
	{
		_superType = type;
		
		// A SuperLong fish also changes its item type to RunFish, so its color-based sprite is
		// replaced by "super" in RefreshGraphics.
		if (type == FigureType.SuperLong)
		{
			Type = ItemType.RunFish;
			SoundManager.PlaySound(SoundType.ButterflyCollected);
        }
		
		RefreshGraphics();
	}
	
	public FigureType GetSuperType()
	{
		return _superType;
    }

	protected override void Update()
	{
        base.Update();
		UpdateAnimateSuperEffects();
    }

	private void UpdateAnimateSuperEffects()
	{
		// A Cross fish pulses between scale 0.9 and 1.1 at 0.7 per second, so each half of the
		// pulse takes about 0.29 s.
		if (_isAnimateCross)
		{
			if (_isSizeGrow)
			{
				MainSprite.scale += new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED);

				if (MainSprite.scale.x >= 1.1f)
				{
					_isSizeGrow = false;
				}
			}
			else
			{
				MainSprite.scale -= new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED);
				
				if (MainSprite.scale.x <= 0.9f)
				{
					_isSizeGrow = true;
				}
			}
		}
	}

	public override void Move(ItemCoords target, ItemsMoveController currentController)
	{
		// Resets the jump offset on the graphics first, so the fish does not travel with a raised
		// sprite.
		StopJumpAnim();
		base.Move(target, currentController);
	}

	protected override void RefreshGraphics()
	{
		_isAnimateCross = false;
		// Types outside the listed colors fall back to "blue".
		string sprite = "blue";
		switch (Type)
		{
			case ItemType.FishRed:
			{
				sprite = "red";
				break;
			}
			case ItemType.FishGreen:
			{
				sprite = "green";
				break;
			}
			case ItemType.FishBlue:
			{
				sprite = "blue";
				break;
			}
			case ItemType.FishYellow:
			{
				sprite = "yellow";
				break;
			}
			case ItemType.FishPurple:
			{
				sprite = "purple";
				break;
			}
			case ItemType.FishOrange:
			{
				sprite = "orange";
				break;
			}
			case ItemType.FishWhite:
			{
				sprite = "white";
				break;
			}
		}
		
		MainSprite.renderer.enabled = true;

		SpriteSuperIndicatior.transform.rotation = Quaternion.identity;

		// The suffix is added to the color name, so FishRed with LongHorizontal becomes
		// "redHorizontal". SuperLong ignores color, and Cross keeps the plain color while enabling
		// the pulse.
		switch (_superType)
		{
			case FigureType.Cross:
			{
				_isAnimateCross = true;
				break;
			}
			case FigureType.LongHorizontal:
			{
				sprite += "Horizontal";
				break;
			}
			case FigureType.LongVertical:
			{
				sprite += "Vertical";
				break;
			}
			case FigureType.SuperLong:
			{
				sprite = "super";
				break;
			}
			case FigureType.Simple:
			{
				// Only the Simple case hides the indicator here; nothing in this method turns it
				// on.
				SpriteSuperIndicatior.gameObject.SetActive(false);
				break;
			}
		}
		
		MainSprite.SetSprite(sprite);
	}

	protected override void ClearType()
	{
		base.ClearType();
		// Pooled fish come back as plain pieces, so the super type is cleared on reuse.
		_superType = FigureType.Simple;
	}

	#endregion

	#region DAMAGE_PERFORM
	IEnumerator PerformDamage(bool asCenter)
	{
		bool destroy = false;
		// A centre hit reports the goal once and keeps the sprite visible. The item is not
		// destroyed.
		if (asCenter)
		{
            if (!_destroyReported)
            {
				MyFieldController.TaskController.ReportFishDestroyed(this);
				_destroyReported = true;
            }
        }
        else
        {
            if (!_destroyReported)
            {
				MyFieldController.TaskController.ReportFishDestroyed(this);
				_destroyReported = true;
			}
            MainSprite.renderer.enabled = false;
            destroy = true;
		}

		MyFieldController.ParticlesController.EmmitBuubles(Coords);
		
		// Lightning and the extra 0.5 s pause happen only for a normal hit on a super fish, so its
		// callback comes about 0.6 s after the hit instead of 0.1 s.
		if (!asCenter)
		{
			bool superEffect = false;
			
			SpriteSuperIndicatior.gameObject.SetActive(false);
			
			switch (_superType)
			{
				case FigureType.EigthStar:
				{
					MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Cross);
					superEffect = true;
					break;
				}
				case FigureType.LongHorizontal:
				{
					MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Horizontal);
					superEffect = true;
					break;
				}
				case FigureType.LongVertical:
				{
					MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Vertical);
					superEffect = true;
					break;
				}
			}
			
			if (superEffect)
			{
				if (!_isExplosiveSoundPlayed)
				{
					_isExplosiveSoundPlayed = true;
					SoundManager.PlaySound(SoundType.Explosion);
				}
				
				yield return new WaitForSeconds(0.5f);

				_isExplosiveSoundPlayed = false;
			}
		}
		yield return new WaitForSeconds(0.1f);
		_currentDestroyer.OnSingleTileDamaged(this, destroy);
	}
	
	IEnumerator PerformNearDamage()
	{
		// Only one layer is removed per neighbour hit: oil is checked first, and the conch is
		// touched only when there is no oil.
		if (IsInOil())
		{
			SetOilState(false);
			
			MyFieldController.OnOilDamaged();
			
			SoundManager.PlaySound(SoundType.Sand);
		}
		else if (IsInConch())
		{
			// Particles take the conch level from before the decrease, so the effect matches the
			// layer being broken.
			MyFieldController.ParticlesController.EmmitConch(Coords, _conchLevel);
			
			DecreaseConchLevel();
			
			SoundManager.PlaySound(SoundType.Crate);
		}
		
		yield return new WaitForSeconds(0.3f);
		
		// A neighbour hit never destroys the fish.
		_currentDestroyer.OnSingleTileDamaged(this, false);
	}
	#endregion
	#region PACKAGE

	public bool IsInPackage()
	{
		return _isInPackage;
	}

	void RefreshPackageGraphics()
	{
		if (_isInPackage)
		{
			Package.SetActive(true);
		}
		else
		{
			Package.SetActive(false);
		}
	}

	public void SetPackageState(bool isEnabled)
	{
		_isInPackage = isEnabled;
		RefreshPackageGraphics();
	}

	#endregion

	#region FROZEN

    public bool IsOnStar()
    {
        return _isOnStar;
    }

    void RefreshStarGraphics()
    {
        if (_isOnStar)
        {
            starIndication.SetActive(true);
        }
        else
        {
            starIndication.SetActive(false);
        }

        Transform t = starIndication.GetComponent<Transform>();

        // Red, blue, orange and white fish use the first star offset, and every other type uses
        // the second, so the array needs at least two entries.
        if (Type == ItemType.FishRed || Type == ItemType.FishBlue || Type == ItemType.FishOrange || Type == ItemType.FishWhite)
        {
            t.localPosition = starIndictaionPositions[0];
        }
        else
        {
            t.localPosition = starIndictaionPositions[1];
        }
    }

    public void SetStarState(bool isEnabled)
    {
        _isOnStar = isEnabled;
        RefreshStarGraphics();
    }
	#endregion

    #region AQUARIUM
	
	public bool IsInAquarium()
	{
		return _aquariumLevel > 0;
	}
	
	public void DamageAquarium()
	{
		_aquariumLevel--;
		RefreshAquariumGraphics();
	}
	
	public void SetAquariumState(int level)
	{
		_aquariumLevel = level;
		RefreshAquariumGraphics();
	}
	
	void RefreshAquariumGraphics()
	{
		// Level 2 or more shows both aquarium overlays, level 1 shows the first only, and 0 or
		// less shows none.
		if (_aquariumLevel > 1)
		{
			AquariumGraphics1.SetActive(true);
			AquariumGraphics2.SetActive(true);
		}
		else
		{
			if (_aquariumLevel > 0)
			{
				AquariumGraphics1.SetActive(true);
				AquariumGraphics2.SetActive(false);
			}
			else
			{
				AquariumGraphics1.SetActive(false);
				AquariumGraphics2.SetActive(false);
			}
		}
	}
	#endregion

    #region CONCH
	void RefreshConchGraphics()
	{
		// Sprites exist for levels 1 to 3. While any conch remains, the fish sprite is hidden
		// behind it.
		if (_conchLevel > 0)
		{
			ConchGraphics.gameObject.SetActive(true);
			
			switch (_conchLevel)
			{
				case 1:
				{
					ConchGraphics.SetSprite("conch");
					break;
				}
				case 2:
				{
					ConchGraphics.SetSprite("conch_2");
					break;
				}
				case 3:
				{
					ConchGraphics.SetSprite("conch_3");
					break;
				}
			}
			
			MainSprite.renderer.enabled = false;
		}
		else
		{
			ConchGraphics.gameObject.SetActive(false);
			MainSprite.renderer.enabled = true;
		}
	}
	
	public void SetConchLevel(int level)
	{
		_conchLevel = level;
		RefreshConchGraphics();
	}
	
	public void DecreaseConchLevel()
	{
		_conchLevel--;
		
		// Clamped, so extra neighbour hits on a bare fish keep the level at 0.
		if (_conchLevel < 0)
		{
			_conchLevel = 0;
		}
		
		RefreshConchGraphics();
	}
	
	public bool IsInConch()
	{
		return _conchLevel > 0;
	}
	#endregion

	#region OIL

    public bool IsInOil()
    {
        return _isInOil;
    }

    public void SetOilState(bool enabled)
    {
        _isInOil = enabled;
        RefreshOilGraphics();
    }

    void RefreshOilGraphics()
    {
        if (_isInOil)
        {
            OilGraphics.SetActive(true);
        }
        else
        {
            OilGraphics.SetActive(false);
        }
    }
	#endregion
	
	#region ECHINUS

	/// <summary>
	/// Only the main graphics are refreshed here; the counter text changes only when
	/// RefreshEchinusText is called.
	/// </summary>
	public void SetEchinusState(int echinusSteps)
	{
		_echinusSteps = echinusSteps;
		RefreshGraphics();
	}
	
	void ClearEchinus()
	{
		// -1 marks a fish with no echinus; IsEchinus treats 0 or less the same way.
		_echinusSteps = -1;
		RefreshGraphics();
	}
	
	public int GetEchinusSteps()
	{
		return _echinusSteps;
    }

	public bool IsEchinus()
	{
		return _echinusSteps > 0;
	}
	
	/// <summary>
	/// Returns true when the count runs out. Starting from 2, the first call leaves 1 and returns
	/// false; the next leaves 0, hides the sprite and text, and returns true.
	/// </summary>
	public bool DecreaseEchinus()
	{
		_echinusSteps--;
		
		if (_echinusSteps > 0)
		{
			RefreshGraphics();
			return false;
		}
		else
		{
			MainSprite.gameObject.SetActive(false);
			EchinusText.gameObject.SetActive(false);
			return true;
		}
	}

	public void RefreshEchinusText()
	{
		if (IsEchinus())
		{
			EchinusText.gameObject.SetActive(true);
			EchinusText.text = _echinusSteps.ToString();
			// The shadow copy gets the same number so the two text layers stay aligned.
			EchinusTextShadow.text = _echinusSteps.ToString();
		}
		else
		{
			EchinusText.gameObject.SetActive(false);
		}
	}

	#endregion

	protected override bool IsCanSelect()
	{
		return !MyFieldController.GetInputLockedState() && !IsInAquarium() && !IsInConch() && !IsInOil();
	}

	public override bool IsCanDamageBackField()
	{
		return !IsInOil() && !IsInConch() && !IsInAquarium();
	}
}
