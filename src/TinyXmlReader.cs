/*
 * Scans an XML string one tag at a time. Each Read call searches from a saved position for the
 * next "<...>". Everything between the brackets becomes tagName, with a leading "/" marking a
 * closing tag. For an opening tag, the trimmed text up to the next "<" is stored in content. There
 * is no handling of attributes, entities or nesting, and callers loop on Read until it returns
 * false.
 */
using UnityEngine;
using System.Collections.Generic;


public class TinyXmlReader
{
    //----------------------------------------------
    // Public member variables

    public string tagName = string.Empty;
	public string content = string.Empty;
	public bool isOpeningTag = false;


    //----------------------------------------------
    // Private member variables

    string xmlString = string.Empty;
    /// <summary>
    /// The scan position carries over between Read calls, so each call continues where the last one
    /// stopped.
    /// </summary>
    int idx = 0;


    //----------------------------------------------
    // Setup functions

    public TinyXmlReader(string newXmlString)
    {
        this.xmlString = newXmlString;
    }

    //----------------------------------------------
    // Game functions

    public bool Read()
    {
        idx = xmlString.IndexOf("<", idx);
        if(idx == -1)
        {
            return false;
        }

        idx += 1;
        int end = xmlString.IndexOf(">", idx);
        if(end == -1)
        {
            return false;
        }

        tagName = xmlString.Substring(idx, end - idx);
        // The position is left on the '>', which is why content starts at idx + 1. For "<a> hi
        // </a>", end is 2, tagName is "a" and content runs from index 3 up to the '<' at 7, giving
        // "hi".
        idx = end;

        if(tagName.StartsWith("/"))
        {
            isOpeningTag = false;
            // Closing tags do not clear content, so it still holds the text of the last opening
            // tag.
            tagName = tagName.Remove(0, 1);
        }
        else
        {
            isOpeningTag = true;
        }

        if(isOpeningTag)
        {
            int next = xmlString.IndexOf("<", idx);
            if(next == -1)
            {
                // An opening tag with no later "<" returns false, even though tagName and
                // isOpeningTag were already updated.
                return false;
            }

            content = xmlString.Substring(idx + 1, next - idx - 1);
            content = content.Trim();
        }

        return true;
    }

    public bool Read(string endingTag)
    {
        bool retVal = Read();

        // This returns false when the closing tag matches endingTag, so a loop on Read(endingTag)
        // ends at that element's close tag.
        if(tagName == endingTag && !isOpeningTag)
        {
            retVal = false;
        }

        return retVal;
    }

}//END class TinyXmlReader
