using UnityEngine;

public interface AnimationSequence
{
    // Should return true when done
    bool HasCompleted();
    // Update this by dt
    void Update(float dt);
    // Called when the animation is finished. This is your chance to finish any hanging actions.
    public void OnFinished() { }
}
