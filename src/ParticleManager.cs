/*
 * Spawns particle prefabs from a serialized list indexed by ParticleType and parents them under
 * given transforms or UI sprites. It copies or sets sorting layers on them so they render above
 * their owners. Most spawn methods add what they create to one shared tracked list, which
 * StopVisualEffects and DeleteParticle destroy from. CreateVisualEffects picks an effect by key:
 * some place fixed particles once, while others start a coroutine that keeps spawning randomly
 * chosen stars while the _needEffect flag stays true. Positions on UI sprites are written as
 * percentages and converted by PercentToDistance against the sprite's width and height.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
	/// <summary>
	/// Cached by the instance getter on first access; it stays null, and the getter keeps
	/// searching, while no ParticleManager exists in the scene.
	/// </summary>
	private static ParticleManager _instance;

	/// <summary>
	/// When true, GetParticle returns the first prefab for every type, so all spawns use that one
	/// entry.
	/// </summary>
	public bool DisableParticles;

	/// <summary>
	/// Indexed by the integer value of ParticleType, so list order must follow the enum; element 0
	/// is also the fallback for a bad index.
	/// </summary>
	[SerializeField] private List<GameObject> particlesPrefabs;
	/// <summary>
	/// Path points as percentage pairs, x against the sprite width and y against its height,
	/// converted by PercentToDistance in MiraParticles.
	/// </summary>
	[SerializeField] private Vector2[] spiritFirePath;

	/// <summary>
	/// Spawned objects owned by this manager; StopVisualEffects destroys and clears them all, and
	/// DeleteParticle removes one.
	/// </summary>
	private readonly List<GameObject> _usedPaticles = new List<GameObject>();

	/// <summary>
	/// Handle of the coroutine started by CreateVisualEffects, kept so StopVisualEffects can stop
	/// it.
	/// </summary>
	private IEnumerator _effectCoroutine;
	/// <summary>
	/// Loop condition of the star coroutines; each one finishes on its next check after the flag
	/// turns false.
	/// </summary>
	private bool _needEffect;

	public static ParticleManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ParticleManager>();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Spawns the prefab as a sibling of particleParent, which must carry a SpriteRenderer, and
	/// sorts every child ParticleSystem renderer sortDifference above that sprite. The rotation is
	/// applied before parenting, and the transform.parent setter keeps world orientation, so rotate
	/// ends up as world rotation. The offset is set after parenting, so it is local to
	/// particleParent's parent. Example: a parent order of 10 with the default sortDifference gives
	/// order 15.
	/// </summary>
	public void GenerateParticle(ParticleType type, Transform particleParent, Vector3 offset = new Vector3(),
		int sortDifference = 5, Vector3 rotate = new Vector3())
	{
		if (!IsParticleLoaded(type))
		{
			return;
		}

		GameObject part = Instantiate(GetParticle(type));
		part.transform.localEulerAngles = rotate;
		part.transform.parent = particleParent.parent;
		part.transform.localPosition = offset;

		ParticleSystem[] particles = part.GetComponentsInChildren<ParticleSystem>();

		string parentLayer = particleParent.GetComponent<SpriteRenderer>().sortingLayerName;
		int parentOrder = particleParent.GetComponent<SpriteRenderer>().sortingOrder;
		foreach (Renderer p in particles.Select(part1 => part1.GetComponent<Renderer>()))
		{
			// Renderers tagged Cloud keep their own sorting layer and only take the sorting order.
			if (p.gameObject.tag != "Cloud")
			{
				p.sortingLayerName = parentLayer;
			}

			p.sortingOrder = parentOrder + sortDifference;
		}

		_usedPaticles.Add(part);
	}

	/// <summary>
	/// Places a Stars particle under particleParent's parent with a fixed offset, tilt and 1.42
	/// scale, and sorts it 5 above the sprite. Only the root ParticleSystem renderer is adjusted.
	/// </summary>
	public void GenerateConstructParticle(Transform particleParent)
	{
		if (!IsParticleLoaded(ParticleType.Stars))
		{
			return;
		}

		GameObject part = Instantiate(GetParticle(ParticleType.Stars), Vector3.zero, Quaternion.identity);
		part.transform.parent = particleParent.parent;
		part.transform.localPosition = new Vector3(0, -0.78f, 0);
		part.transform.localEulerAngles = new Vector3(-60, 180, 180);
		part.transform.localScale *= 1.42f;

		ParticleSystem particle = part.GetComponent<ParticleSystem>();
        
		string parentLayer = particleParent.GetComponent<SpriteRenderer>().sortingLayerName;
		int parentOrder = particleParent.GetComponent<SpriteRenderer>().sortingOrder;

		Renderer p = particle.GetComponent<Renderer>();
		p.sortingLayerName = parentLayer;

		p.sortingOrder = parentOrder + 5;
	}

	/// <summary>
	/// Spawns a particle as a child of a UI sprite. SetParent with false keeps the prefab's local
	/// values, and offset then replaces its local position. Only the root Renderer gets the sorting
	/// layer.
	/// </summary>
	public void GenerateParticleForSprite(ParticleType type, UIBasicSprite parentSprite, Vector3 offset = new Vector3(), string sortingLayerName = "OverUILayer")
	{
		if (!IsParticleLoaded(type))
		{
			return;
		}

		GameObject part = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);

		part.transform.SetParent(parentSprite.transform, false);
		part.transform.localPosition = offset;
		part.GetComponent<Renderer>().sortingLayerName = sortingLayerName;

		_usedPaticles.Add(part);
	}

	/// <summary>
	/// Stops and destroys the current effect before starting a new one, then sets _needEffect back
	/// to true. That order matters because StopVisualEffects clears the flag, and setting it first
	/// would end the new coroutine's loop at once. Keys 2 and 7 share one effect, and an unlisted
	/// key leaves nothing running.
	/// </summary>
	public void CreateVisualEffects(string character, UI2DSprite parentSprite, bool fullSize = true)
	{
		StopVisualEffects();
		_needEffect = true;

		switch (character)
		{
			case "1":
				_effectCoroutine = ZikimoParticles(parentSprite, fullSize);
				StartCoroutine(_effectCoroutine);
				break;
			case "2":
				ProfessorParticles(parentSprite);
				break;
			case "3":
				_effectCoroutine = JaneParticles(parentSprite);
				StartCoroutine(_effectCoroutine);
				break;
			case "4":
				_effectCoroutine = MartinParticles(parentSprite, fullSize);
				StartCoroutine(_effectCoroutine);
				break;
			case "5":
				_effectCoroutine = BarterParticles(parentSprite, fullSize);
				StartCoroutine(_effectCoroutine);
				break;
			case "6":
				_effectCoroutine = MiraParticles(parentSprite, fullSize);
				StartCoroutine(_effectCoroutine);
				break;
			case "7":
				ProfessorParticles(parentSprite);
				break;
			case "15":
				EldestParticles(parentSprite);
				break;
		}
	}


	/// <summary>
	/// Ignores objects that are not in the tracked list, so nothing spawned elsewhere is destroyed
	/// here.
	/// </summary>
	public void DeleteParticle(GameObject particleToDelete)
	{
		if (!_usedPaticles.Contains(particleToDelete))
		{
			return;
		}

		_usedPaticles.Remove(particleToDelete);
		Destroy(particleToDelete);
	}

	/// <summary>
	/// Destroys the tracked objects, then lowers the flag and stops the stored coroutine.
	/// </summary>
	public void StopVisualEffects()
	{
		if (_usedPaticles.Count > 0)
		{
			foreach (GameObject part in _usedPaticles)
			{
				Destroy(part);
			}

			_usedPaticles.Clear();
		}

		_needEffect = false;
		if (_effectCoroutine != null)
		{
			StopCoroutine(_effectCoroutine);
		}
	}

	/// <summary>
	/// Every 1.5 to 2.5 seconds, spawns one of three stars chosen uniformly (the int Random.Range
	/// excludes its upper bound, giving 0 to 2) at a fixed spot for that colour. Each star is
	/// parented with the world-keeping transform.parent setter and then given a local position, so
	/// the spot is in the sprite's local space. fullSize only moves the white star.
	/// </summary>
	private IEnumerator ZikimoParticles(UI2DSprite parentSprite, bool fullSize)
	{
		List<ParticleType> particles = new List<ParticleType>
		{
			ParticleType.StarYellow,
			ParticleType.StarWhite,
			ParticleType.StarBlue
		};

		// Size is sampled once, so resizing the sprite while the loop runs does not move later
		// stars.
		int width = parentSprite.width;
		int height = parentSprite.height;

		while (_needEffect)
		{
			ParticleType type = particles[Random.Range(0, particles.Count)];
			GameObject shine = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);
			shine.transform.parent = parentSprite.transform;

			switch (type)
			{
				case ParticleType.StarYellow:
					shine.transform.localPosition =
						new Vector2(PercentToDistance(width, 16.1f), PercentToDistance(height, 24.1f));
					break;
				case ParticleType.StarWhite:
					if (fullSize)
					{
						shine.transform.localPosition =
							new Vector2(PercentToDistance(width, 3.9f), PercentToDistance(height, -6.9f));
					}
					else
					{
						shine.transform.localPosition =
							new Vector2(PercentToDistance(width, 15.4f), PercentToDistance(height, 47.8f));
					}

					break;
				case ParticleType.StarBlue:
					shine.transform.localPosition =
						new Vector2(PercentToDistance(width, 6.6f), PercentToDistance(height, 38f));
					break;
			}

			shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
			yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));
		}
	}

	/// <summary>
	/// Places one smoke particle up and to the left of the sprite, positioned with
	/// PercentToDistance; it runs once, with no coroutine.
	/// </summary>
	private void ProfessorParticles(UI2DSprite parentSprite)
	{
		int width = parentSprite.width;
		int height = parentSprite.height;

		GameObject shine = Instantiate(GetParticle(ParticleType.ProfessorSmoke), Vector3.zero, Quaternion.identity);
		shine.transform.SetParent(parentSprite.transform, false);
		shine.transform.localPosition =
			new Vector2(PercentToDistance(width, -47.8f), PercentToDistance(height, 68.7f));
		shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";

		_usedPaticles.Add(shine);
	}

	/// <summary>
	/// Keeps the prefab's own local position under the sprite, since SetParent is called with false
	/// and no position is set.
	/// </summary>
	private void EldestParticles(UI2DSprite parentSprite)
	{
		GameObject particle = Instantiate(GetParticle(ParticleType.EldestPart));
		particle.transform.SetParent(parentSprite.transform, false);
		particle.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
		
		_usedPaticles.Add(particle);
	}

	/// <summary>
	/// Same loop as ZikimoParticles, with its own three positions and no size variant.
	/// </summary>
	public IEnumerator JaneParticles(UI2DSprite parentSprite)
	{
		List<ParticleType> particles = new List<ParticleType>
		{
			ParticleType.StarYellow,
			ParticleType.StarWhite,
			ParticleType.StarBlue
		};

		int width = parentSprite.width;
		int height = parentSprite.height;

		while (_needEffect)
		{
			ParticleType type = particles[Random.Range(0, particles.Count)];
			GameObject shine = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);
			shine.transform.parent = parentSprite.transform;

			switch (type)
			{
				case ParticleType.StarYellow:
					shine.transform.localPosition = new Vector2(PercentToDistance(width, 23.9f),
						PercentToDistance(height, 29.9f));
					break;
				case ParticleType.StarWhite:
					shine.transform.localPosition =
						new Vector2(PercentToDistance(width, 82.5f), PercentToDistance(height, 69.9f));
					break;
				case ParticleType.StarBlue:
					shine.transform.localPosition =
						new Vector2(PercentToDistance(width, -5.6f), PercentToDistance(height, 93.3f));
					break;
			}


			shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
			yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));
		}
	}

	/// <summary>
	/// Same loop as ZikimoParticles; fullSize switches the yellow and blue star positions.
	/// </summary>
	public IEnumerator MartinParticles(UI2DSprite parentSprite, bool fullSize)
	{
		List<ParticleType> particles = new List<ParticleType>
		{
			ParticleType.StarYellow,
			ParticleType.StarWhite,
			ParticleType.StarBlue
		};

		int width = parentSprite.width;
		int height = parentSprite.height;

		while (_needEffect)
		{
			ParticleType type = particles[Random.Range(0, particles.Count)];
			GameObject shine = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);
			shine.transform.parent = parentSprite.transform;

			switch (type)
			{
				case ParticleType.StarYellow:
					if (fullSize)
					{
						shine.transform.localPosition =
							new Vector2(PercentToDistance(width, 28.3f), PercentToDistance(height, -14.5f));
					}
					else
					{
						shine.transform.localPosition =
							new Vector2(PercentToDistance(width, 0.9f), PercentToDistance(height, 25));
					}

					break;
				case ParticleType.StarWhite:
					shine.transform.localPosition =
						new Vector2(PercentToDistance(width, 52.2f), PercentToDistance(height, 72.7f));
					break;
				case ParticleType.StarBlue:
					if (fullSize)
					{
						shine.transform.localPosition =
							new Vector2(PercentToDistance(width, -14.2f), PercentToDistance(height, 14.4f));
					}
					else
					{
						shine.transform.localPosition =
							new Vector2(PercentToDistance(width, -35.4f), PercentToDistance(height, 49.1f));
					}

					break;
			}

			shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
			yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));
		}
	}

	/// <summary>
	/// Runs while this component is enabled and the window queue holds exactly one window. It
	/// neither reads _needEffect nor is stored in _effectCoroutine, so StopVisualEffects does not
	/// end it. Each pass waits 3.5 seconds, then picks 0, 1 or 2: a blue star, a white star, or
	/// five red particles stepping along a row 0.7 seconds apart. The condition is checked only
	/// between passes, so a red sequence that has started plays to its end, about 7 seconds
	/// including the first wait.
	/// </summary>
	public IEnumerator TotemParticles(UI2DSprite parentSprite)
	{
		while (enabled && WindowManager.instance.WindowsQueue.Count == 1)
		{
			yield return new WaitForSeconds(3.5f);

			int randomValue = Random.Range(0, 3);
			List<ParticleType> particles = new List<ParticleType>
			{
				ParticleType.StarBlue,
				ParticleType.StarWhite,
				ParticleType.PersPartRed
			};

			// Size is re-read on each pass, unlike in the star loops.
			int width = parentSprite.width;
			int height = parentSprite.height;

			switch (randomValue)
			{
				case 0:
					GameObject partBlue = Instantiate(GetParticle(particles[0]), Vector3.zero, Quaternion.identity);
					partBlue.transform.parent = parentSprite.transform;
					partBlue.transform.localPosition =
						new Vector2(PercentToDistance(width, 6.18f), PercentToDistance(height, -5.7f));
					partBlue.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
					break;
				case 1:
					GameObject partWhite = Instantiate(GetParticle(particles[1]), Vector3.zero, Quaternion.identity);
					partWhite.transform.parent = parentSprite.transform;
					partWhite.transform.localPosition =
						new Vector2(PercentToDistance(width, 89.56f), PercentToDistance(height, 11));
					partWhite.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
					break;
				case 2:
					GameObject partRedSequence1 = Instantiate(GetParticle(particles[2]), Vector3.zero, Quaternion.identity);
					partRedSequence1.transform.parent = parentSprite.transform;
					partRedSequence1.transform.localPosition =
						new Vector2(PercentToDistance(width, 0), PercentToDistance(height, 93.11f));
					partRedSequence1.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
					yield return new WaitForSeconds(0.7f);

					GameObject partRedSequence2 = Instantiate(GetParticle(particles[2]), Vector3.zero, Quaternion.identity);
					partRedSequence2.transform.parent = parentSprite.transform;
					partRedSequence2.transform.localPosition =
						new Vector2(PercentToDistance(width, 15.5f), PercentToDistance(height, 90.26f));
					partRedSequence2.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
					yield return new WaitForSeconds(0.7f);

					GameObject partRedSequence3 = Instantiate(GetParticle(particles[2]), Vector3.zero, Quaternion.identity);
					partRedSequence3.transform.parent = parentSprite.transform;
					partRedSequence3.transform.localPosition =
						new Vector2(PercentToDistance(width, 28.68f), PercentToDistance(height, 86));
					partRedSequence3.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
					yield return new WaitForSeconds(0.7f);

					GameObject partRedSequence4 = Instantiate(GetParticle(particles[2]), Vector3.zero, Quaternion.identity);
					partRedSequence4.transform.parent = parentSprite.transform;
					partRedSequence4.transform.localPosition = new Vector2(PercentToDistance(width, 37.2f), PercentToDistance(height, 80.76f));
					partRedSequence4.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
					yield return new WaitForSeconds(0.7f);

					GameObject partRedSequence5 = Instantiate(GetParticle(particles[2]), Vector3.zero, Quaternion.identity);
					partRedSequence5.transform.parent = parentSprite.transform;
					partRedSequence5.transform.localPosition =
						new Vector2(PercentToDistance(width, 38.76f), PercentToDistance(height, 75.53f));
					partRedSequence5.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
					yield return new WaitForSeconds(0.7f);
					break;
			}
		}
	}

	/// <summary>
	/// Same loop as ZikimoParticles, except the blue star gets a set position only when fullSize is
	/// true, and in both cases its start size is halved.
	/// </summary>
	public IEnumerator BarterParticles(UI2DSprite parentSprite, bool fullSize)
	{
		List<ParticleType> particles = new List<ParticleType>
		{
			ParticleType.StarYellow,
			ParticleType.StarWhite,
			ParticleType.StarBlue
		};

		int width = parentSprite.width;
		int height = parentSprite.height;

		while (_needEffect)
		{
			ParticleType type = particles[Random.Range(0, particles.Count)];
			GameObject shine = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);
			shine.transform.parent = parentSprite.transform;

			switch (type)
			{
				case ParticleType.StarYellow:
					if (fullSize)
					{
						shine.transform.localPosition = new Vector2(PercentToDistance(width, 5.3f),
							PercentToDistance(height, -45.5f));
					}
					else
					{
						shine.transform.localPosition = new Vector2(PercentToDistance(width, 12.9f),
							PercentToDistance(height, 42.5f));
					}

					break;
				case ParticleType.StarWhite:
					shine.transform.localPosition =
						new Vector2(PercentToDistance(width, -53f), PercentToDistance(height, 45.4f));
					break;
				case ParticleType.StarBlue:
					if (fullSize)
					{
						shine.transform.localPosition =
							new Vector2(PercentToDistance(width, 7f), PercentToDistance(height, 90.7f));
					}

					// Halves the start size of newly emitted particles; for example, 0.4 becomes
					// 0.2.
					shine.GetComponent<ParticleSystem>().startSize /= 2f;
					break;
			}

			shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
			yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));
		}
	}

	/// <summary>
	/// Spawns any particle type under Parent, keeping the prefab's local transform. It tracks the
	/// object so StopVisualEffects or DeleteParticle can destroy it, and returns it for further
	/// setup.
	/// </summary>
	public GameObject InstantiateParticle(ParticleType particleType, GameObject Parent)
	{
		GameObject particle = Instantiate(GetParticle(particleType), Vector3.zero, Quaternion.identity);
		particle.transform.SetParent(Parent.transform, false);
		
		_usedPaticles.Add(particle);

		return particle;
	}

	/// <summary>
	/// With fullSize, starts two spirit fires looping along spiritFirePath, one lap in 6 seconds
	/// and the other in 8, so they drift apart, plus a fixed blue-lights particle; all three are
	/// tracked. It then spawns one blue star at a fixed spot every 1.5 to 4.5 seconds while
	/// _needEffect is true.
	/// </summary>
	private IEnumerator MiraParticles(UI2DSprite parentSprite, bool fullSize)
	{
		int width = parentSprite.width;
		int height = parentSprite.height;

		//spirite fire
		if (fullSize)
		{
			// Converts each percentage pair to a local offset and widens it to Vector3, the
			// element type the iTween path takes. Example: a sprite width of 300 and x of 20 give
			// 150 / 100 * 20 = 30.
			List<Vector3> fireVectorPath =
				spiritFirePath.Select(dot => new Vector2(PercentToDistance(width, dot.x), PercentToDistance(height, dot.y))).Select(dummy => (Vector3) dummy).ToList();
        
			GameObject fire = Instantiate(GetParticle(ParticleType.SpiritFire), Vector3.zero, Quaternion.identity);
			fire.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
			fire.transform.SetParent(parentSprite.transform, false);
			_usedPaticles.Add(fire);
			// islocal makes the path points local to the sprite, matching the converted offsets.
			iTween.MoveTo(fire, iTween.Hash("islocal", true, "looptype", iTween.LoopType.loop, "path", fireVectorPath.ToArray(),
				"easetype", iTween.EaseType.linear, "movetopath", false, "time", 6));

			GameObject fire2 = Instantiate(GetParticle(ParticleType.SpiritFire), Vector3.zero, Quaternion.identity);
			fire2.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
			fire2.transform.SetParent(parentSprite.transform, false);
			_usedPaticles.Add(fire2);
			iTween.MoveTo(fire2, iTween.Hash("islocal", true, "looptype", iTween.LoopType.loop, "path", fireVectorPath.ToArray(),
				"easetype", iTween.EaseType.linear, "movetopath", false, "time", 8));

			GameObject blueLights = Instantiate(GetParticle(ParticleType.BlueLights), Vector3.zero, Quaternion.identity);
			blueLights.transform.SetParent(parentSprite.transform, false);

			blueLights.transform.localPosition = new Vector2(PercentToDistance(width, 4.7f), PercentToDistance(height, -51));
			_usedPaticles.Add(blueLights);
			blueLights.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
		}
        
		while (_needEffect)
		{
			GameObject shine = Instantiate(GetParticle(ParticleType.StarBlue), Vector3.zero, Quaternion.identity);
			shine.transform.parent = parentSprite.transform;
			shine.transform.localPosition = new Vector2(PercentToDistance(width, -7.6f), PercentToDistance(height, 59));

			shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
			yield return new WaitForSeconds(Random.Range(1.5f, 4.5f));
		}
	}

	/// <summary>
	/// Converts a percentage of half the given size into a distance, so 100 reaches half the width
	/// or height and negative values go the other way. Example: distance 400 and percent 25 give
	/// 200 / 100 * 25 = 50.
	/// </summary>
	public float PercentToDistance(float distance, float percent)
	{
		float result = (distance / 2f) / 100f * percent;
		return result;
	}

	/// <summary>
	/// Looks up the prefab by the enum's integer value. An index outside the list throws, is caught
	/// and logged, and the first prefab is returned instead, so callers get an object rather than
	/// an exception.
	/// </summary>
	public GameObject GetParticle(ParticleType type)
	{
		try
		{
			return DisableParticles ? particlesPrefabs[0] : particlesPrefabs[(int) type];
		}
		catch
		{
			DebugLogger.Error(this, "Партикл не был добавен. Функция вернет пустой партикл (без анимации).");
			return particlesPrefabs[0];
		}
	}

	/// <summary>
	/// Spawns the particle inside shapeBox and sizes its emission shape to the sprite's local size.
	/// GetComponentInChildren returns the first ParticleSystem found on shapeBox or below it, so
	/// the new particle is the one resized only when no earlier one exists there.
	/// </summary>
	public void GenerateScaledParticle(ParticleType type, UISprite shapeBox)
	{
		GenerateParticleForSprite(type, shapeBox);
		ParticleSystem.ShapeModule shape = shapeBox.GetComponentInChildren<ParticleSystem>().shape;
		// ShapeModule is a struct, but its properties write through to the particle system, so no
		// reassignment is needed.
		shape.scale = shapeBox.localSize;
	}

	/// <summary>
	/// False only when the chosen list entry, or the fallback entry, is null.
	/// </summary>
	private bool IsParticleLoaded(ParticleType type)
	{
		return GetParticle(type) != null;
	}

	[ContextMenu("Update Particles")]
	public void LoadParticles()
	{
	}
}
