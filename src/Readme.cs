/*
 * ScriptableObject holding a title, an icon, a loadedLayout flag and a list of sections, each with
 * a heading, text, link text and a URL.
 */
using System;
using UnityEngine;
public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;
    public Section[] sections;
    public bool loadedLayout;

    [Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }
}
