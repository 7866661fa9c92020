/*
 * Moves a package one lane sideways. It plays a jump animation on the child "Box", and when
 * JumpEnd is called it adds the box's local offset to the root position. Only one jump runs at a
 * time, and the optional callback fires when the jump ends. The A and D keys also start jumps
 * directly.
 */
using UnityEngine;
using System;
using System.Linq;

public class Jumper : MonoBehaviour
{
    private bool isJumping;

    public bool IsJumping { get => isJumping; }

    /// <summary>
    /// Stores the callback of the current jump and is replaced on each accepted jump.
    /// </summary>
    private Action onJumpEnd;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private Transform GetBox()
    {
        return transform.Find("Box");
    }

    /// <summary>
    /// Returns false if a jump is already running or the direction is not "left" or "right".
    /// Otherwise it plays "jump_left" or "jump_right" and marks the package as jumping until
    /// JumpEnd.
    /// </summary>
    private bool Jump(string direction, Action callback)
    {
        if (isJumping)
        {
            return false;
        }
        if (!(new [] { "left", "right" }).Contains(direction))
        {
            return false;
        }
        onJumpEnd = callback;
        GetBox()?.GetComponent<Animation>()?.Play($"jump_{direction}");
        isJumping = true;
        return true;
    }

    public bool JumpRight(Action callback = null)
    {
        return Jump("right", callback);
    }

    public bool JumpLeft(Action callback = null)
    {
        return Jump("left", callback);
    }

    public void JumpEnd()
    {
        isJumping = false;
        GetBox().GetComponent<Animation>()?.Stop();
        // The animated offset is moved onto the root and the box is reset to zero, so the box
        // stays where the animation left it. For example, a box ending at local z -6 shifts the
        // root by -6 on z.
        gameObject.transform.position += GetBox().localPosition;
        GetBox().localPosition = Vector3.zero;
        onJumpEnd?.Invoke();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            JumpRight();
        }
        else if (Input.GetKeyDown(KeyCode.A))
        {
            JumpLeft();
        }
        
    }
}
