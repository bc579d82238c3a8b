/*
 * Static helpers that retarget existing or cloned NGUI widgets: they look up children null-safely,
 * remove localization components, overwrite label text, replace click handlers and swap button
 * sprites and enabled state. CloneButton chains these in order, instantiating a template under a
 * parent, activating it, rewiring its click, stripping localization and then setting text. Every
 * component search passes true, so inactive children are affected as well.
 */
using System;
using UnityEngine;

public static class TeamPlayUi
{
    public static Transform Find(Transform _root, string _path)
    {
        // Returns null instead of throwing when the root is missing, so lookups on optional UI
        // need no separate root check.
        return (_root != null) ? _root.Find(_path) : null;
    }

    public static GameObject FindObject(Transform _root, string _path)
    {
        // A null root and a missing path both end up as null here.
        var child = Find(_root, _path);
        return (child != null) ? child.gameObject : null;
    }

    // ================================================================
    // 로컬라이즈 제거
    // ================================================================

    public static void StripLocalize(GameObject _object)
    {
        // Each component is disabled before Destroy because Destroy only takes effect at the end
        // of the frame, so it stays inactive until it is removed.
        foreach (var localize in _object.GetComponentsInChildren<UILocalize>(true))
        {
            localize.enabled = false;
            GameObject.Destroy(localize);
        }

        foreach (var localizeEx in _object.GetComponentsInChildren<UILocalizeEx>(true))
        {
            localizeEx.enabled = false;
            GameObject.Destroy(localizeEx);
        }
    }

    // ================================================================
    // 텍스트 설정
    // ================================================================

    public static void SetText(GameObject _object, string _text)
    {
        // Every label under the object, inactive ones included, receives the same text.
        foreach (var label in _object.GetComponentsInChildren<UILabel>(true))
            label.text = _text;
    }

    // ================================================================
    // 이벤트 재연결
    // ================================================================

    public static void Rewire(GameObject _button, Action _onClick)
    {
        // 기존 UIButtonMessage, UIEventTrigger, UIEventListener를 제거
        foreach (var message in _button.GetComponentsInChildren<UIButtonMessage>(true))
            GameObject.Destroy(message);

        // Triggers and listeners are destroyed outright here, unlike SetClick, which keeps
        // triggers and only clears their lists.
        foreach (var trigger in _button.GetComponentsInChildren<UIEventTrigger>(true))
            GameObject.Destroy(trigger);

        foreach (var listener in _button.GetComponentsInChildren<UIEventListener>(true))
            GameObject.Destroy(listener);

        // UIButton 이벤트 교체 (기존 delegate를 모두 지우고 첫 버튼에 새로 추가)
        var buttons = _button.GetComponentsInChildren<UIButton>(true);
        // All UIButton delegates are cleared, but only the first one found gets the new callback,
        // which is the root's own UIButton when it has one; with no UIButton nothing is wired.
        foreach (var uibutton in buttons)
            uibutton.onClick.Clear();

        if (buttons.Length > 0)
        {
            EventDelegate.Add(buttons[0].onClick, () =>
            {
                // A null action is checked at click time, so passing null leaves a clickable
                // button that does nothing.
                if (_onClick != null)
                    _onClick();
            });
        }
    }

    // ================================================================
    // 간단한 클릭 이벤트 설정 (onClick.Add 방식)
    // ================================================================

    public static void SetClick(GameObject _button, Action _onClick)
    {
        foreach (var message in _button.GetComponentsInChildren<UIButtonMessage>(true))
            GameObject.Destroy(message);

        // The target is chosen in order: the first UIEventTrigger wins, then the first UIButton,
        // and a UIEventListener on the root is used only when neither exists.
        var triggers = _button.GetComponentsInChildren<UIEventTrigger>(true);
        var buttons = _button.GetComponentsInChildren<UIButton>(true);

        foreach (var trigger in triggers)
            trigger.onClick.Clear();
        foreach (var btn in buttons)
            btn.onClick.Clear();

        EventDelegate.Callback callback = () =>
        {
            if (_onClick != null)
                _onClick();
        };

        if (triggers.Length > 0)
        {
            EventDelegate.Add(triggers[0].onClick, callback);
        }
        else if (buttons.Length > 0)
        {
            EventDelegate.Add(buttons[0].onClick, callback);
        }
        else
        {
            // Get attaches a listener when none is present, and assigning onClick replaces any
            // delegate already set there.
            UIEventListener.Get(_button).onClick = (_go) => callback();
        }
    }

    // ================================================================
    // 버튼 복제
    // ================================================================

    public static GameObject CloneButton(GameObject _template, GameObject _parent, string _text, Action _onClick)
    {
        // AddChild instantiates the template under the parent, and the clone is activated before
        // it is rewired.
        var clone = NGUITools.AddChild(_parent, _template);
        clone.SetActive(true);
        Rewire(clone, _onClick);
        StripLocalize(clone);
        // Text is set last, after the localization components are disabled and queued for removal.
        SetText(clone, _text);
        return clone;
    }

    // ================================================================
    // 스타일 설정
    // ================================================================

    public static void SetButtonStyle(GameObject _button, string _sprite, bool _enabled)
    {
        // button_new* 스프라이트를 교체
        foreach (var sprite in _button.GetComponentsInChildren<UISprite>(true))
        {
            // Only sprites whose name begins with "button_new" change: "button_new_blue" is
            // replaced, "icon_star" is kept, and a null name is skipped before StartsWith runs.
            if (sprite.spriteName != null && sprite.spriteName.StartsWith("button_new"))
                sprite.spriteName = _sprite;
        }

        // 활성/비활성
        foreach (var uibutton in _button.GetComponentsInChildren<UIButton>(true))
            uibutton.isEnabled = _enabled;

        // Colliders follow the same flag, so a disabled button also stops taking touches.
        foreach (var collider in _button.GetComponentsInChildren<Collider2D>(true))
            collider.enabled = _enabled;
    }
}
