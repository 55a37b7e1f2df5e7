/*
 * Animates a flat spectator from a sprite sheet. Each state sets a frame range, a speed and
 * whether it loops. Update advances animationIdx once per 0.2 s of scaled time and writes the
 * matching texture offset, then UpdateNormal picks the next state from the Point and Applause
 * flags or from the end of a clip. A state chosen there is entered on the next Update.
 */
using UnityEngine;


public class PubblicoBillboard : MonoBehaviour {
	
	
	

	
	
	/// <summary>
	/// Accumulates time scaled by animSpeed; each 0.2 of it steps one frame.
	/// </summary>
	public float animationTimer;
	public int animationIdx;
	
	/// <summary>
	/// frameE is the last frame shown when looping and one past the last when not.
	/// </summary>
	public int frameB;
	public int frameE =10;
	
	
	public int teamId; 
	
	
	public bool needToEsult = false;
	
	public bool needToProtest = false;
	
	
	
	public enum State {
		STATE_NONE,
		STATE_IDLE,
		STATE_APPLAUSO,
		STATE_MANO_SU,
		STATE_APPLAUSO2
	}
	
	public State stateCurr;
	
	public State stateNext;
	
	
	
	protected float timer;
	
	protected float randomTimer;
	
	
	protected bool looping = false;
	
	protected bool endAnim = false;
	
	
	protected float animSpeed = 1.0f;
	
	// Use this for initialization
	void Start () {
		
		this.teamId = Random.Range(0, 2);
		
		
		this.frameB = 8;
		this.frameE = 8;
		this.looping = true;

		this.animationIdx = this.frameB;
		this.timer = 0;
		
		this.stateCurr = State.STATE_IDLE;
		this.stateNext = State.STATE_IDLE;
	}
	
	
	
	public void Point (int team) {
		
		if (this.teamId == team) {
			
			this.needToEsult = true;
			
		} else {	
			
			this.needToProtest = true;
		}
		
		
		
		
	}

	public void Applause () {
		this.needToEsult = true;
	}
	
	public void Reset () {
		this.needToEsult = false;
		this.needToProtest = false;
	}
	
	
	
	void UpdateNormal () {
		
		switch (this.stateCurr) {
			
			case State.STATE_IDLE:
				if (this.needToEsult) {
					

					// Even or odd over 0–99 gives the two applause variants equal odds.
					int val = Random.Range(0, 100);
					
					if (val % 2 == 0 ) {
						this.stateNext = State.STATE_APPLAUSO;
					} else {
						this.stateNext = State.STATE_APPLAUSO2;
					}
					

					
					this.needToEsult = false;
				} 
				
				
				
				// Checked after cheering, so a protest wins when both flags are set.
				if (this.needToProtest) {
					this.stateNext = State.STATE_MANO_SU;
					
					this.needToProtest = false;
				}
				
				
				
				break;
				
				
				
			case State.STATE_MANO_SU:
				
				
				if ( endAnim) {
					
					this.endAnim = false;
					
					this.stateNext = State.STATE_IDLE;
				}
				
				
				
				break;
				
				


				
			case State.STATE_APPLAUSO:
				
				
				// Looping applause never sets endAnim, so it stops after the 2–6 s randomTimer
				// instead.
				if ( this.timer > this.randomTimer) {
					
					this.endAnim = false;
					
					this.stateNext = State.STATE_IDLE;
				}
				

				
				break;
				
				
				
				
			case State.STATE_APPLAUSO2:
				
				
				if ( endAnim) {
					
					this.endAnim = false;
					
					this.stateNext = State.STATE_IDLE;
				}
				
				
				
				break;
				


				
		}
		
		
	}
	

	
	// Update is called once per frame
	void Update () {
		
		
		this.timer += Time.deltaTime;
		

	
	
		if (this.stateCurr != this.stateNext) {
			
			this.stateCurr = this.stateNext;
			
			if (this.stateCurr == State.STATE_IDLE) {
				
				this.animSpeed = 1;
				
				// With frameB equal to frameE, the loop wraps 9 back to 8 before drawing, which
				// keeps idle on a still frame.
				this.frameB = 8;
				this.frameE = 8;
				
				this.animationIdx = this.frameB;
				
				this.looping = true;
			}
			
			
			
			if (this.stateCurr == State.STATE_APPLAUSO) {
				
				
				// Speed 6 steps a frame about every 0.033 s, cycling frames 0 to 7.
				this.animSpeed = 6;
				
				this.frameB = 0;
				this.frameE = 7;
				
				this.animationIdx = this.frameB;
				
				this.looping = true;

			}
			
			
			if (this.stateCurr == State.STATE_MANO_SU) {
				
				
				this.animSpeed = 2;
				
				this.frameB = 9;
				this.frameE = 16;
				
				this.animationIdx = this.frameB;
				
				this.looping = false;
				
				
			}
			
			
			
			if (this.stateCurr == State.STATE_APPLAUSO2) {
				
				
				this.animSpeed = 2;
				
				this.frameB = 16;
				this.frameE = 26;
				
				this.animationIdx = this.frameB;
				
				this.looping = false;

			}
			
			
			
			
			this.timer = 0;
			


			this.randomTimer = Random.Range(2.0f, 6.0f);

			this.endAnim = false;

		}
		
		
		this.animationTimer += Time.deltaTime * this.animSpeed;
		// Because this is an if rather than a loop, at most one frame is stepped per Update and
		// leftover time carries over.
		if (this.animationTimer >= 0.2f) {
			
			this.animationIdx += 1; 

			if (this.looping) {
				if (this.animationIdx > this.frameE) {
					this.animationIdx = this.frameB;
				}
			} else { 
				// Non-looping clips hold on frameE − 1: MANO_SU shows frames 9 to 15 and then sets
				// endAnim.
				if (this.animationIdx >= this.frameE) {
					this.animationIdx = this.frameE - 1;
					
					this.endAnim = true;
				}
			}
			
			
			this.animationTimer -= 0.2f;
			
			
			
		}
		
		
		
		// Column is index mod 8 and row is index div 8 over 4 rows; index 10 gives x 0.25, y 0.25,
		// offset (0.25, 0.5): v is flipped since texture v grows upward, and the offset is the
		// row's lower edge, a quarter below its top.
		float x = (float) ((this.animationIdx % 8)) / 8;
		float y = (float) (this.animationIdx / 8) / 4;
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(x, 0.75f - y));
		
		
		
		
		
		
		
		this.UpdateNormal();
		
	}
}
