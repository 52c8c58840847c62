/*
 * A gallery entry that unlocks when its statistic requirements hold; otherwise it shows a locked
 * thumbnail and refuses selection. Awake evaluates the requirements once into isSatisfy and sets
 * the thumbnail for the configured costume. It also subscribes to the gallery canvas's onToggle,
 * so unlocked thumbnails switch between unlocked[0] and unlocked[1]. A locked item's description
 * can show the requirement targets, formatted and passed as placeholder arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class GalleryMenuItem : MenuItemScript
{
    [SerializeField]
    private GalleryCanvas galleryCanvas;
    [SerializeField]
    private Sprite[] unlocked = new Sprite[2];
    [SerializeField]
    private string lockedDescriptionKey;
    private DescriptionText description;
    [SerializeField]
    private bool replaceLocale;
    [SerializeField]
    private Image thumb;
    [SerializeField]
    private Sprite locked;
    [SerializeField]
    private Require[] requires;
    [SerializeField]
    private bool isAnd;
    private bool isSatisfy;

    protected override void Awake()
    {
        base.Awake();
        if (requires.Length == 0)
            isSatisfy = true;
        else
        {
            // With isAnd, the result starts true and flips to false at the first unmet
            // requirement; without it, the result starts false and flips to true at the first met
            // one. For example, isAnd false with results [false, true] stops at index 1 with true.
            isSatisfy = isAnd;
            for (int i = 0; i < requires.Length; i++)
            {
                bool satisfy = CheckRequire(requires[i]);
                if (satisfy == !isAnd)
                {
                    isSatisfy = !isAnd;
                    break;
                }
            }
        }

        if (!isSatisfy)
            thumb.sprite = locked;
        else
            SetThumbnail(GameConfig.instance.costume.Value);

        if (description != null)
            SetDescriptionKey(description);

        galleryCanvas.onToggle += SetThumbnail;
    }

    void SetThumbnail(bool costume)
    {
        if (isSatisfy)
            thumb.sprite = unlocked[costume ? 1 : 0];
    }

    bool CheckRequire(Require req)
    {
        switch (req.type)
        {
            case Type.Int:
                return CompareValue<int>(int.Parse(req.target), int.Parse(StatisticsCounter.instance.GetValue(req.statKey)), req.compare);
            case Type.Float:
                return CompareValue<float>(float.Parse(req.target), float.Parse(StatisticsCounter.instance.GetValue(req.statKey), CultureInfo.InvariantCulture), req.compare);
            case Type.Bool:
                // Bool requirements compare the stored strings directly, without parsing.
                return CompareValue<string>(req.target, StatisticsCounter.instance.GetValue(req.statKey), req.compare);
        }
        // Any other type counts as met.
        return true;
    }

    bool CompareValue<T>(T target, T value, Mine.Compare.Compare compare) where T : IComparable
    {
        switch(compare)
        {
            case Mine.Compare.Compare.OrLess:
                // The arguments are target-first, so OrLess means stat <= target; target 3 with
                // stat 2 gives 3.CompareTo(2) > 0, which is true.
                return target.CompareTo(value) >= 0;
            case Mine.Compare.Compare.Equal:
                return target.CompareTo(value) == 0;
            case Mine.Compare.Compare.OrMore:
                return target.CompareTo(value) <= 0;
        }

        // Any other Compare value counts as unmet.
        return false;
    }

    protected override IEnumerator WaitInput()
    {
        while (true)
        {
            yield return null;
            if (Input.GetButtonDown("Fire"))
            {
                if (isSatisfy)
                    submitEvent?.Invoke();
                else
                    SoundManager.instance.Play("System", "Invalid");
            }
        }
    }

    public override void SetDescriptionKey(DescriptionText desc)
    {
        // Keeps the first DescriptionText it receives, which lets Awake refresh the text later.
        if (description == null)
            description = desc;
        if (isSatisfy)
            description.SetKey(descriptionKey);
        else if(!replaceLocale)
            description.SetKey(lockedDescriptionKey);
        else
        {
            string[] strings = new string[requires.Length];
            for (int i = 0; i < requires.Length; i++)
            {
                switch (requires[i].type)
                {
                    case Type.Int:
                        // Int targets are reformatted with replaceFormat. Float targets are read
                        // as seconds and formatted as a TimeSpan, so "90" becomes 00:01:30 with
                        // format hh\:mm\:ss. Bool entries stay null.
                        strings[i] = int.Parse(requires[i].target).ToString(requires[i].replaceFormat);
                        break;
                    case Type.Float:
                        strings[i] = TimeSpan.FromSeconds(float.Parse(requires[i].target)).ToString(requires[i].replaceFormat);
                        break;
                }
            }
            description.SetKey(lockedDescriptionKey, strings);
        }
    }

    public enum Type
    {
        Int,
        Float,
        Bool
    }

    [Serializable]
    public class Require
    {
        public string statKey;
        public string target;
        public Type type;
        public Mine.Compare.Compare compare;
        public string replaceFormat;
    }
}
