/*
 * Fits a vertical parabola through a start, middle and end point, then replays it one step at a
 * time. PassPoints flattens the three points to horizontal distances from the start and solves for
 * height = fA·d² + fB·d + fC. It also finds where the height reaches zero and counts how long
 * fixed steps take to get there. Step then advances the distance `step` and writes the matching 3D
 * point. PassPoints resets step and fhitTime, so it must run before Step.
 */
using System;
using UnityEngine;
  [Serializable]
	public class BallPhysic
	{
    private float fA, fB, fC;
    private Vector3 vS, vE, vDir;
    public float stepMidDistance, stepDistance;
    public Vector3 vHitGround;
    public Vector3 vMidPoint;
    public Vector3 vEnd;
    public float fhitGroundTime, fhitTime;
    public float step;
    public float speed=1;
    /// <summary>
    /// Indexed by ManagerVolleyGame.instance().ballSpeedIndex in both stepping loops, so that index
    /// must stay within 0 to 4.
    /// </summary>
    public float[] speedMult = { 1, 1.25f, 1.5f, 1.75f, 2.0f };
    public float GetStep()
    {
      return step;
    }
    public void PassPoints(Vector3 vA, Vector3 vB, Vector3 vC, float _speed)
    {
      speed = _speed;
      vMidPoint = vB;
      vEnd = vC;
      vS= vA;
      vE = vC;
      vS.y = 0;
      vE.y = 0;
      vDir = vE - vS;
      vDir.Normalize();
      // Curve x is horizontal distance from the start, so the start sits at x = 0. The three
      // distances must differ, or det below is zero.
      vA.x = 0;
      Vector3 vHM = vB;
      vHM.y = 0;
      vB.x = Vector3.Distance(vS, vHM);
      vHM = vC;
      vHM.y = 0;
      vC.x = Vector3.Distance(vS, vHM);
      step = 0;
      stepMidDistance = vB.x;
      stepDistance = vC.x;

      float[,] M = new float[3, 3];
      float[,] INV = new float[3, 3];
      M[0, 0] = vA.x * vA.x; M[0, 1] = vA.x; M[0, 2] = 1;
      M[1, 0] = vB.x * vB.x; M[1, 1] = vB.x; M[1, 2] = 1;
      M[2, 0] = vC.x * vC.x; M[2, 1] = vC.x; M[2, 2] = 1;
      float det = M[0, 0] * (M[2, 2] * M[1, 1] - M[2, 1] * M[1, 2]) - M[1, 0] * (M[2, 2] * M[0, 1] - M[2, 1] * M[0, 2]) + M[2, 0] * (M[1, 2] * M[0, 1] - M[1, 1] * M[0, 2]);

      INV[0, 0] = (M[2, 2] * M[1, 1] - M[2, 1] * M[1, 2]) / det;
      INV[0, 1] = -(M[2, 2] * M[0, 1] - M[2, 1] * M[0, 2]) / det;
      INV[0, 2] = (M[1, 2] * M[0, 1] - M[1, 1] * M[0, 2]) / det;

      INV[1, 0] = -(M[2, 2] * M[1, 0] - M[2, 0] * M[1, 2]) / det;
      INV[1, 1] = (M[2, 2] * M[0, 0] - M[2, 0] * M[0, 2]) / det;
      INV[1, 2] = -(M[1, 2] * M[0, 0] - M[1, 0] * M[0, 2]) / det;

      INV[2, 0] = (M[2, 1] * M[1, 0] - M[2, 0] * M[1, 1]) / det;
      INV[2, 1] = -(M[2, 1] * M[0, 0] - M[2, 0] * M[0, 1]) / det;
      INV[2, 2] = (M[1, 1] * M[0, 0] - M[1, 0] * M[0, 1]) / det;

      // Example: heights 1, 3 and 0 at distances 0, 4 and 8 give fA = -0.15625, fB = 1.125 and fC
      // = 1.
      fA = INV[0, 0] * vA.y + INV[0, 1] * vB.y + INV[0, 2] * vC.y;
      fB = INV[1, 0] * vA.y + INV[1, 1] * vB.y + INV[1, 2] * vC.y;
      fC = INV[2, 0] * vA.y + INV[2, 1] * vB.y + INV[2, 2] * vC.y;

      float fX = 0;
      float fDelta = fB * fB - 4 * fA * fC;
      if( fDelta >= 0 )
      {
        float fx0=(-fB+Mathf.Sqrt(fDelta))/(2*fA);
        float fx1=(-fB-Mathf.Sqrt(fDelta))/(2*fA);
        // In that example the roots are -0.8 and 8. The smaller one is negative, so fX becomes 8.
        // With no real root fX stays 0, and vHitGround equals the flattened start.
        if(fx1<fx0 )
        {
          fX = fx1;
          if (fX < 0)
            fX = fx0;
        }
        else
        {
          fX = fx0;
          if (fX < 0)
            fX = fx1;
        }
      }

      vHitGround = vS +vDir*fX;

      fhitTime = 0;
      fhitGroundTime = 0;
      float fXC = 0;
      // Repeats Step's advance with fixedDeltaTime until the height drops below zero, so
      // fhitGroundTime is the fixed-step flight time at the current speed index.
      while (true)
      {
        float fX0 = fXC;
        float fX1 = fXC + 0.05f;

        float fY0 = fA * fX0 * fX0 + fB * fX0 + fC;
        float fY1 = fA * fX1 * fX1 + fB * fX1 + fC;
        float fD = Mathf.Atan2(fY1 - fY0, fX1 - fX0);
        fXC += Mathf.Cos(fD) * speed *speedMult[ManagerVolleyGame.instance().ballSpeedIndex] * Time.fixedDeltaTime;

        if (fY0 < 0)
          break;

        fhitGroundTime += Time.fixedDeltaTime;
      }
    }

    public void Step( ref Vector3 _v,float deltaTime)
    {
      float fX0 = step;
      float fX1 = step + 0.05f;

      float fY0 = fA * fX0 * fX0 + fB * fX0 + fC;
      float fY1 = fA * fX1 * fX1 + fB * fX1 + fC;
      float fD = Mathf.Atan2(fY1 - fY0, fX1 - fX0);
      // Horizontal advance is scaled by the cosine of the local slope, so the distance along the
      // arc grows by about speed·mult·deltaTime per call.
      step += Mathf.Cos(fD) * speed * speedMult[ManagerVolleyGame.instance().ballSpeedIndex] * deltaTime;

      // The point uses the distance from before this call's advance.
      _v =vS + vDir * fX0;
      _v.y = fY0;
      fhitTime += deltaTime;
   }

    public void Step(ref Vector3 _v)
    {
        Step( ref _v, Time.fixedDeltaTime );
    }
	}
