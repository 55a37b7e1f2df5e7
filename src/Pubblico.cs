/*
 * Builds a random spectator in Start from body part renderers, a skin texture, hair and glasses,
 * then drives its legacy Animation component through a timed state machine. Update sends seated
 * characters to UpdateSit and the rest to UpdateNormal. Each step first enters a pending stateNext
 * by crossfading to its loop and restarting the timers. The current state's case then picks the
 * next state from its timer or from the flags that Point and Applause set, and finally the timer
 * advances. Transition clips run inside STATE_ANIMATION_BLENDING, which waits for the clip's
 * length and then moves to stateAfterAnimation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pubblico : MonoBehaviour {
	
	// The parts that possibly make up a character:
	public GameObject lowerBodySit1;
	public GameObject lowerBodySit2;
	
	/// <summary>
	/// Start maps lower body ids 0 and 1 to the two sitting meshes above and ids 2 to 4 to these
	/// three standing ones.
	/// </summary>
	public GameObject lowerBody1;
	public GameObject lowerBody2;
	public GameObject lowerBody3;
	
	
	public GameObject upperBody1;
	public GameObject upperBody2;
	
	/// <summary>
	/// Start shows at most one entry of hair, picked at random, and hides the rest.
	/// </summary>
	public List<GameObject> hair;
	public List<GameObject> glasses;
	public GameObject hat;
	
	public GameObject facialHair1;
	public GameObject facialHair2;
	
	// idle
	public AnimationClip idle_base;
	public AnimationClip idle_base_to_esult;


	/// <summary>
	/// Every CrossFade call passes a clip's name, so each clip here must also be present under that
	/// name on this object's Animation component.
	/// </summary>
	public AnimationClip fianco_idle;
	public AnimationClip fianco_to_protesta1;
	public AnimationClip fianco_to_protesta2;


	public AnimationClip fianco_to_incrociate;
	public AnimationClip incrociate_to_fianco;
	public AnimationClip incrociate_idle;
	public AnimationClip incrociate_to_applauso;

	public AnimationClip applauso_idle;


	public AnimationClip seduto_to_applauso;
	public AnimationClip applauso_to_seduto;

	public AnimationClip idle_seduto;
	public AnimationClip idle_seduto_panchina;
	public AnimationClip idle_mano_su;

	public AnimationClip mano_su;
	public AnimationClip mano_giu;

	/// <summary>
	/// Textures indexed by SetSkin; Start picks one at random.
	/// </summary>
	public List<Texture> skin;

	/// <summary>
	/// stateCurr is the state being run, and setting stateNext to another value makes the next step
	/// enter that state.
	/// </summary>
	public Pubblico.State stateCurr;
	
	public Pubblico.State stateNext;
	
	/// <summary>
	/// The state that STATE_ANIMATION_BLENDING hands over to once animTimer has elapsed.
	/// </summary>
	public Pubblico.State stateAfterAnimation;
	
	
	public enum State {
		STATE_NONE,
		STATE_IDLE,
		STATE_IDLE_SEDUTO,
		STATE_FIANCO,
		STATE_INCROCIATE,
		STATE_APPLAUSO,
		STATE_BASE_TO_ESULT,
		STATE_MANO_SU,
		STATE_ANIMATION_BLENDING
	}
	
	/// <summary>
	/// Seconds to stay in a looping state, redrawn between 2 and 6 on every state entry.
	/// </summary>
	public float randomTimer = 0;
	
	/// <summary>
	/// Length of the transition clip in play; the blending case waits until timer reaches it.
	/// </summary>
	public float animTimer = 0;
	
	/// <summary>
	/// Seconds since the last state entry; it is reset to 0 there and advanced at the end of each
	/// step.
	/// </summary>
	public float timer = 0;
	
	/// <summary>
	/// Set only in Start from stance, and it selects UpdateSit or UpdateNormal for the object's
	/// lifetime.
	/// </summary>
	public bool sit = false;
	
	public int teamId = 0;
	
	/// <summary>
	/// Requests stay set until a state's case consumes them or Reset clears them, so a state that
	/// does not read a flag leaves it pending.
	/// </summary>
	public bool needToEsult = false;
	public bool needToProtest = false;
	
	public Pubblico.Stance stance = Pubblico.Stance.SIT_GROUND;


	public enum Stance {
		SIT_GROUND,
		SIT_BENCH,
		STAND
	}

	/// <summary>
	/// Blend time in seconds used by every CrossFade in this class.
	/// </summary>
	public float crossfadeTime;

	public bool isElf;

	public void OnPauseGame() {

	}

	public void OnResumeGame() {

	}

	/// <summary>
	/// Every state entry turns the NeckTracker on, and entering MANO_SU turns it off again right
	/// after.
	/// </summary>
	void TrackBall(bool state) {
	
		GetComponent<NeckTracker>().rotate = state;
		
	}

	/// <summary>
	/// Writes skin[i] as the main texture of the first material on every body part, sitting and
	/// standing alike, so whichever part Start shows wears the same skin.
	/// </summary>
	public void SetSkin(int i) {


		// Elves keep their own textures.
		if (isElf) {
			return;
		}




		lowerBodySit1.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", skin[i]);
		lowerBodySit2.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", skin[i]);

		lowerBody1.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", skin[i]);
		lowerBody2.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", skin[i]);
		lowerBody3.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", skin[i]);

		upperBody1.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", skin[i]);
		upperBody2.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", skin[i]);

	}
	
	// Use this for initialization
	void Start() {

		// The integer Random.Range excludes its upper bound, so the draw runs from 0 to Count − 1.
		SetSkin(UnityEngine.Random.Range(0, this.skin.Count ));


		// Either 0 or 1; Point compares against it.
		teamId = Random.Range(0, 2);


		// lowerBodyId falls in 0–4 and upperBodyId in 0–1.
		int lowerBodyId = Random.Range(0, 5);
		int upperBodyId = Random.Range(0, 2);

		sit = false;

		// Standing characters redraw until they get a standing lower body: 2, 3 or 4.
		if (stance == Pubblico.Stance.STAND) {
			while (lowerBodyId == 0 || lowerBodyId == 1) {
				lowerBodyId = Random.Range(0, 5);
			}
		}


		// Seated stances replace the draw with their sitting mesh, and setting sit routes every
		// later Update to UpdateSit.
		if (stance == Pubblico.Stance.SIT_GROUND) {
			lowerBodyId = 0;
			sit = true;
		}

		if (stance == Pubblico.Stance.SIT_BENCH) {
			lowerBodyId = 1;
			sit = true;
		}

		// Elves take the first lower and upper body whatever the draw or stance.
		if (isElf) {
			lowerBodyId = 2;
			upperBodyId = 0;
		}





		// Only the renderer whose id matches stays on, giving one lower and one upper body.
		lowerBodySit1.GetComponent<Renderer>().enabled = (lowerBodyId == 0);
		lowerBodySit2.GetComponent<Renderer>().enabled = (lowerBodyId == 1);

		
		lowerBody1.GetComponent<Renderer>().enabled = (lowerBodyId == 2);
		lowerBody2.GetComponent<Renderer>().enabled = (lowerBodyId == 3);
		lowerBody3.GetComponent<Renderer>().enabled = (lowerBodyId == 4);
		
		
		upperBody1.GetComponent<Renderer>().enabled = (upperBodyId == 0);
		upperBody2.GetComponent<Renderer>().enabled = (upperBodyId == 1);
		
		int i              = 0;
		int hairIdActive   = Random.Range(0, hair.Count);
		foreach (GameObject h in hair) {
			h.GetComponent<Renderer>().enabled = (i == hairIdActive);
			i++;
		}

		i              = 0;
		hairIdActive   = Random.Range(0, hair.Count);
		foreach (GameObject h in glasses) {
			h.GetComponent<Renderer>().enabled = (i == hairIdActive);
			i++;
		}




		// Hat and facial hair are hidden on non-elves and left as they are on elves.
		if (!isElf) {
			hat.GetComponent<Renderer>().enabled = false;
			facialHair1.GetComponent<Renderer>().enabled = false;
			facialHair2.GetComponent<Renderer>().enabled = false;
		}

		// Plays the component's default clip until the first state entry crossfades away from it.
		GetComponent<Animation>().Play();


		// For standing characters, 0 keeps STATE_IDLE, 1 picks FIANCO and 2 picks INCROCIATE;
		// seated ones always start in STATE_IDLE_SEDUTO.
		int _index = Random.Range(0, 3);

		stateNext = Pubblico.State.STATE_IDLE;

		if (!sit) {
			if (_index == 1) {
				this.stateNext = Pubblico.State.STATE_FIANCO;
			}

			if (_index == 2) {
				this.stateNext = Pubblico.State.STATE_INCROCIATE;
			}

		} else {
			this.stateNext = Pubblico.State.STATE_IDLE_SEDUTO;
		}
			  

		randomTimer = Random.Range(2.0f, 6.0f);
		
		timer = 0;



		if (isElf) {
			lowerBody1.GetComponent<Renderer>().enabled = true;
			upperBody1.GetComponent<Renderer>().enabled = true;
		}



	}
	
	/// <summary>
	/// A point for this character's team sets needToEsult, and a point for any other team sets
	/// needToProtest; the state machine acts on the flag in a later step.
	/// </summary>
	public void Point(int team) {

		if (teamId == team) {
			needToEsult = true;
		} else {
			needToProtest = true;
		}



	}

	/// <summary>
	/// Requests cheering whatever the team.
	/// </summary>
	public void Applause() {
		needToEsult = true;
	}
	
	/// <summary>
	/// Clears pending requests. While applauding, it also sets timer equal to randomTimer, so the
	/// applause case ends on the next step: standing characters go to IDLE, and seated ones start
	/// applauso_to_seduto.
	/// </summary>
	public void Reset() {

		needToEsult = false;
		needToProtest = false;

		if (stateCurr == Pubblico.State.STATE_APPLAUSO) {
			this.timer = this.randomTimer;
		}

	}
	
	/// <summary>
	/// One step of the standing state machine. A state chosen in the switch is entered only on the
	/// next Update, so every change lags one frame.
	/// </summary>
	void UpdateNormal() {
		
		
		// Entering a state plays its loop and restarts both timers. STATE_ANIMATION_BLENDING has
		// no branch here because the case that chose it has already started the transition clip,
		// which keeps playing.
		if (stateCurr != stateNext) {
			
			TrackBall(true);
			
			
			if (stateNext == Pubblico.State.STATE_IDLE) {
				
				GetComponent<Animation>().CrossFade(this.idle_base.name, this.crossfadeTime);
			}
			
			if (stateNext == Pubblico.State.STATE_FIANCO) {
				GetComponent<Animation>().CrossFade(this.fianco_idle.name, this.crossfadeTime);
			}
			
			if (stateNext == Pubblico.State.STATE_INCROCIATE) {
				GetComponent<Animation>().CrossFade(this.incrociate_idle.name, this.crossfadeTime);
			}
			
			
			
			
			if (stateNext == Pubblico.State.STATE_BASE_TO_ESULT) {
				GetComponent<Animation>().CrossFade(this.idle_base_to_esult.name, this.crossfadeTime);
			}
			
			if (stateNext == Pubblico.State.STATE_APPLAUSO) {
				GetComponent<Animation>().CrossFade(this.applauso_idle.name, this.crossfadeTime);
			}
			
			// The raised hand stops head tracking, undoing the TrackBall(true) above.
			if (stateNext == Pubblico.State.STATE_MANO_SU) {
				
				TrackBall(false);
				
				GetComponent<Animation>().CrossFade(this.idle_mano_su.name, this.crossfadeTime);
			}
			


			stateCurr = stateNext;
			
			randomTimer = Random.Range(2.0f, 6.0f);
			timer = 0;
		}
		
		
		

		switch (stateCurr) {
			
			case Pubblico.State.STATE_IDLE:
				
				// timer is 0 on entry, so a state lasts at least randomTimer plus one frame.
				if (timer >= this.randomTimer) {
					
					this.stateNext = Pubblico.State.STATE_FIANCO;

					
				}
				
				
				
				
				// This check runs after the timer check, so a cheer request overrides a move to
				// FIANCO picked in the same step. needToProtest is not read here.
				if (this.needToEsult) {
					
					this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
					this.stateAfterAnimation = Pubblico.State.STATE_IDLE;
					
					// For example, a 1.5 s clip sets animTimer to 1.5, and the blending case moves
					// on once timer reaches 1.5 after its entry.
					this.animTimer = this.idle_base_to_esult.length;


					GetComponent<Animation>().CrossFade(this.idle_base_to_esult.name, this.crossfadeTime);
					
					this.needToEsult = false;
				}
				
				
				
				break;
				
				
			case Pubblico.State.STATE_FIANCO:
				
				if (timer >= this.randomTimer) {
					
					// Draws 0–49 lead to crossed arms and 50–99 to a raised hand, even odds.
					int val = Random.Range(0, 100);
					
					if (val < 50) {
						this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
						
						
						this.stateAfterAnimation = Pubblico.State.STATE_INCROCIATE;
						
						
						this.animTimer = this.fianco_to_incrociate.length;
						
						
						GetComponent<Animation>().CrossFade(this.fianco_to_incrociate.name, this.crossfadeTime);
						
						
					} else {
						
						this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
						this.stateAfterAnimation = Pubblico.State.STATE_MANO_SU;
						
						this.animTimer = this.mano_su.length;
						
						GetComponent<Animation>().CrossFade(this.mano_su.name, this.crossfadeTime);
						
					}
					
				}
				
				
				
				
				// A protest overrides the timed choice made in the same step, including its
				// CrossFade, because the later CrossFade call takes over. Afterwards the character
				// returns to FIANCO.
				if (this.needToProtest) {


					
					this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
					
					this.stateAfterAnimation = Pubblico.State.STATE_FIANCO;

					
					if (Random.Range(0, 2) == 1) {
					
						this.animTimer = this.fianco_to_protesta1.length;

						GetComponent<Animation>().CrossFade(this.fianco_to_protesta1.name, this.crossfadeTime);
					} else {
					
						this.animTimer = this.fianco_to_protesta2.length;

						GetComponent<Animation>().CrossFade(this.fianco_to_protesta2.name, this.crossfadeTime);
					}
					
					this.needToProtest = false;
				}
				
				
				break;
				
				
				
				
				
				
			case Pubblico.State.STATE_INCROCIATE:
				
				if (timer >= this.randomTimer) {
					
					this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
					this.stateAfterAnimation = Pubblico.State.STATE_FIANCO;
					
					this.animTimer = this.incrociate_to_fianco.length;
					
					GetComponent<Animation>().CrossFade(this.incrociate_to_fianco.name, this.crossfadeTime);
					
				}
				
				
				
				
				// Cheering overrides the timed return to FIANCO, going to applause through
				// incrociate_to_applauso.
				if (this.needToEsult) {
					
					this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
					this.stateAfterAnimation = Pubblico.State.STATE_APPLAUSO;
					
					this.animTimer = this.incrociate_to_applauso.length;

					
					GetComponent<Animation>().CrossFade(this.incrociate_to_applauso.name, this.crossfadeTime);
					
					this.needToEsult = false;
				}
				
				
				
				
				break;
				
				
				

				
			case Pubblico.State.STATE_MANO_SU:
				
				if (timer >= this.randomTimer) {
					
					// Returns directly to the FIANCO loop, with no transition clip.
					this.stateNext = Pubblico.State.STATE_FIANCO;
				}
				
				
				
				break;
				
				
				
			case Pubblico.State.STATE_APPLAUSO:
				
				if (timer >= this.randomTimer) {
					
					// Standing applause ends by crossfading straight to idle_base.
					this.stateNext = Pubblico.State.STATE_IDLE;

				}
				
				

				break; 

				
				
				
			case Pubblico.State.STATE_ANIMATION_BLENDING:		// idle -> SUBSTATE
				
				// Uses animTimer rather than randomTimer, so the state lasts as long as the
				// transition clip.
				if (timer >= this.animTimer) {
					
					this.stateNext = this.stateAfterAnimation;
					
				}
				
				
				break;
				
				
				
		}
		
		
		
		
		// The advance comes after the checks, so the first step in a state always sees timer at 0.
		timer += Time.deltaTime;
		
		
		
		
		
	}
	
	/// <summary>
	/// Seated version of UpdateNormal with the same step order. Its rest state is
	/// STATE_IDLE_SEDUTO, cheering enters applause through seduto_to_applauso, and applause ends
	/// through applauso_to_seduto instead of jumping back.
	/// </summary>
	void UpdateSit() {
		
		
		if (stateCurr != stateNext) {
			
			TrackBall(true);
			
			
			if (stateNext == Pubblico.State.STATE_IDLE_SEDUTO) {
				
				// sit is true only for SIT_GROUND or SIT_BENCH, so the else branch serves bench
				// sitters.
				if (this.stance == Pubblico.Stance.SIT_GROUND)
				{
					GetComponent<Animation>().CrossFade(this.idle_seduto.name, this.crossfadeTime);
				}
				else
				{
					GetComponent<Animation>().CrossFade(this.idle_seduto_panchina.name, this.crossfadeTime);
				}
				
			}
			
			
			

			if (stateNext == Pubblico.State.STATE_FIANCO) {
				
				GetComponent<Animation>().CrossFade(this.fianco_idle.name, this.crossfadeTime);
			}
			
			
			if (stateNext == Pubblico.State.STATE_INCROCIATE) {
				
				GetComponent<Animation>().CrossFade(this.incrociate_idle.name, this.crossfadeTime);
			}



			if (stateNext == Pubblico.State.STATE_APPLAUSO) {
				
				GetComponent<Animation>().CrossFade(this.applauso_idle.name, this.crossfadeTime);
			}
			
			if (stateNext == Pubblico.State.STATE_MANO_SU) {
				
				TrackBall(false);
				
				GetComponent<Animation>().CrossFade(this.idle_mano_su.name, this.crossfadeTime);
			}
			


			stateCurr = stateNext;
			
			
			randomTimer = Random.Range(2.0f, 6.0f);
			timer = 0;
		}
		
		
		
		switch (stateCurr) {
			
				
			case Pubblico.State.STATE_IDLE_SEDUTO:
				
				// When its idle time runs out, a seated character moves on to the fianco_idle
				// loop.
				if (timer >= this.randomTimer) {
					
					this.stateNext = Pubblico.State.STATE_FIANCO;

					
				}
				
				
				
				
				// Seated cheering goes straight into applause.
				if (this.needToEsult) {
					
					this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
					this.stateAfterAnimation = Pubblico.State.STATE_APPLAUSO;
					
					this.animTimer = this.seduto_to_applauso.length;
					
					GetComponent<Animation>().CrossFade(this.seduto_to_applauso.name, this.crossfadeTime);
					
					
					this.needToEsult = false;
				}
				
				
				break;
				
				
				case Pubblico.State.STATE_FIANCO:
				
				if (timer >= this.randomTimer) {
					
					int val = Random.Range(0, 100);
					
					if (val < 50) {
						this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
						
						
						this.stateAfterAnimation = Pubblico.State.STATE_INCROCIATE;
						
						
						this.animTimer = this.fianco_to_incrociate.length;
						
						
						GetComponent<Animation>().CrossFade(this.fianco_to_incrociate.name, this.crossfadeTime);
						
						
					} else {
						
						this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
						this.stateAfterAnimation = Pubblico.State.STATE_MANO_SU;
						
						this.animTimer = this.mano_su.length;
						
						GetComponent<Animation>().CrossFade(this.mano_su.name, this.crossfadeTime);
						
					}
					
				}
				
				
				
				
				if (this.needToProtest) {
					
					this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
					
					this.stateAfterAnimation = Pubblico.State.STATE_FIANCO;
					
					
					
					
					if (Random.Range(0, 2) == 1) {
						
						this.animTimer = this.fianco_to_protesta1.length;
						
						GetComponent<Animation>().CrossFade(this.fianco_to_protesta1.name, this.crossfadeTime);
						
					} else {
						
						this.animTimer = this.fianco_to_protesta2.length;
						
						GetComponent<Animation>().CrossFade(this.fianco_to_protesta2.name, this.crossfadeTime);
					}
					
					this.needToProtest = false;
				}
				
				
				break;
				
				
				case Pubblico.State.STATE_INCROCIATE:
				
				if (timer >= this.randomTimer) {
					
					this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
					this.stateAfterAnimation = Pubblico.State.STATE_FIANCO;
					
					this.animTimer = this.incrociate_to_fianco.length;
					
					GetComponent<Animation>().CrossFade(this.incrociate_to_fianco.name, this.crossfadeTime);
					
				}
				
				
				
				
				if (this.needToEsult) {
					
					this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
					this.stateAfterAnimation = Pubblico.State.STATE_APPLAUSO;
					
					this.animTimer = this.incrociate_to_applauso.length;
					
					
					GetComponent<Animation>().CrossFade(this.incrociate_to_applauso.name, this.crossfadeTime);
					
					this.needToEsult = false;
				}
				

				
				break;
				
				

				
				case Pubblico.State.STATE_MANO_SU:
				
				if (timer >= this.randomTimer) {
					
					this.stateNext = Pubblico.State.STATE_FIANCO;
				}
				
				
				
				break;
				
				
				
				case Pubblico.State.STATE_APPLAUSO:
				
				if (timer >= this.randomTimer) {
					
					// Applause ends with the sit-down clip before returning to STATE_IDLE_SEDUTO.
					this.stateNext = Pubblico.State.STATE_ANIMATION_BLENDING;
					this.stateAfterAnimation = Pubblico.State.STATE_IDLE_SEDUTO;
					this.animTimer = this.applauso_to_seduto.length;
					GetComponent<Animation>().CrossFade(this.applauso_to_seduto.name, this.crossfadeTime);
				}
				
				
				
				break; 
				
				
				
				
				case Pubblico.State.STATE_ANIMATION_BLENDING:		// idle -> SUBSTATE
				
				// As in UpdateNormal, this waits for the transition clip's length.
				if (timer >= this.animTimer) {
					
					this.stateNext = this.stateAfterAnimation;
					
				}
				
				
				break;
				
				

				
		}
		
		
		
		
		timer += Time.deltaTime;
		
	}
	
	
	// Update is called once per frame
	void Update() {
		
		
		// sit never changes after Start, so each character runs only one of the two machines.
		if (this.sit) {
			this.UpdateSit();
		} else {
			this.UpdateNormal();
		}




	}
}
