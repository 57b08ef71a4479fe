/*
 * Base for every screen. Its open state lives in the animator's IsOpen flag, and Open and Close
 * only flip that flag, leaving the transition to the animator. Each frame, Update enables
 * interaction and raycast blocking only while layer 0's current state is named Open, so a menu
 * still animating in or out ignores input. While the menu is open, Update also reapplies its
 * cursor preference. Awake sets both rect offsets to zero, so the rect matches its anchors.
 */
using Assets.Archery_Contest.UI.Scripts;
using UnityEngine;

public class Menu : MonoBehaviour
{
    private const string IsOpenName = "IsOpen";
    
    #region UI References
    private Animator _animator;
    private CanvasGroup _canvasGroup;
    public bool ShouldDisplayCursor = true;
    #endregion

    #region Properties
    public bool IsOpen
    {
        get { return _animator.GetBool(IsOpenName); }
        private set { _animator.SetBool(IsOpenName, value); }
    }
    #endregion

    #region Unity
    public virtual void Awake()
    {
        _animator = GetComponent<Animator>();
        _canvasGroup = GetComponent<CanvasGroup>();

        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.offsetMax = rectTransform.offsetMin = Vector2.zero;
    }
    #endregion

    #region Animation Control
    public virtual void Open()
    {
        UiHelpers.SetCursorVisible(ShouldDisplayCursor);
        IsOpen = true;
    }

    public void Close()
    {
        IsOpen = false;
    }

    /// <summary>
    /// Uses <see cref="CanvasGroup"/> to allow user interactions and block raycasts, 
    /// based on the animation state.
    /// </summary>
    public void Update()
    {
        if (_canvasGroup.interactable != IsAnimationStateOpen())
        {
            // The chained assignment keeps blocksRaycasts equal to interactable, which is why only
            // interactable is compared above.
            _canvasGroup.interactable = _canvasGroup.blocksRaycasts = IsAnimationStateOpen();
        }
        EnsureProperCursorVisibility();
    }

    private bool IsAnimationStateOpen()
    {
        return _animator.GetCurrentAnimatorStateInfo(0).IsName("Open");
    }

    private void EnsureProperCursorVisibility()
    {
        if (IsOpen)
        {
            UiHelpers.SetCursorVisible(ShouldDisplayCursor);
        }
    }
    #endregion
}
