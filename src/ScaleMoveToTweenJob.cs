/*
 * Burst-compiled job that moves the scale held in BaseScale[0] toward TargetScale along a straight
 * line by Speed times DeltaTime per run. The scale snaps onto the target once it is within one
 * step, and the caller reads the result back from BaseScale[0].
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using Unity.Mathematics;

[BurstCompile]
public struct ScaleMoveToTweenJob : IJob
{
    [NativeDisableContainerSafetyRestriction] public NativeArray<float3> BaseScale;
    [ReadOnly] public float Speed;
    [ReadOnly] public float DeltaTime;
    [ReadOnly] public float3 TargetScale;

    public void Execute()
    {
        float moveIncrement = Speed * DeltaTime;
        float vectorDistanceX = (TargetScale.x - BaseScale[0].x);
        float vectorDistanceY = (TargetScale.y - BaseScale[0].y);
        float vectorDistanceZ = (TargetScale.z - BaseScale[0].z);
        float squaredDistance = (vectorDistanceX * vectorDistanceX) + (vectorDistanceY *
            vectorDistanceY) + (vectorDistanceZ * vectorDistanceZ);

        // Snapping when the gap is no larger than one step avoids overshoot, and the zero check
        // avoids dividing by a zero magnitude below. Example: from (1,1,1) toward (2,1,1) with
        // Speed 0.5 and DeltaTime 0.1, the step is 0.05 and the distance is 1, so x becomes 1.05.
        if (squaredDistance == 0 || squaredDistance <= moveIncrement * moveIncrement)
        {
            BaseScale[0] = TargetScale;
            return;
        }

        float vectorMagnitude = math.sqrt(squaredDistance);
        BaseScale[0] = new float3(BaseScale[0].x + vectorDistanceX / vectorMagnitude * moveIncrement, BaseScale[0].y +
            vectorDistanceY / vectorMagnitude
            * moveIncrement, BaseScale[0].z + vectorDistanceZ / vectorMagnitude * moveIncrement);
    }
}
