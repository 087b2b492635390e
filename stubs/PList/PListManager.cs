// Stand-in for the PList plug-in (PListManager): ParsePListStr reads an Apple XML property list whose
// root is a dict into a Hashtable. Values: dict -> Hashtable, array -> ArrayList, string -> string,
// integer -> int (long when too big), real -> float, true/false -> bool, date -> DateTime,
// data -> byte[]. The XML is read by System.Xml.
using System;
using System.Collections;
using System.Globalization;
using System.Xml;

public static class PListManager
{
    /// <summary>
    /// Adds the root dict's entries to plist and returns true; returns false when the text is not a
    /// property list with a dict at its root.
    /// </summary>
    public static bool ParsePListStr(string xmlText, ref Hashtable plist)
    {
        try
        {
            var document = new XmlDocument();
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = XmlReader.Create(new System.IO.StringReader(xmlText), settings))
            {
                document.Load(reader);
            }

            XmlElement root = document.DocumentElement;
            if (root != null && root.Name == "plist")
            {
                root = FirstElement(root);
            }
            if (root == null || root.Name != "dict")
            {
                return false;
            }

            if (plist == null)
            {
                plist = new Hashtable();
            }
            foreach (DictionaryEntry entry in ReadDict(root))
            {
                plist[entry.Key] = entry.Value;
            }
            return true;
        }
        catch (XmlException)
        {
            return false;
        }
        catch (FormatException)
        {
            return false;
        }
        catch (OverflowException)
        {
            return false;
        }
    }

    private static XmlElement FirstElement(XmlNode node)
    {
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child is XmlElement element)
            {
                return element;
            }
        }
        return null;
    }

    private static Hashtable ReadDict(XmlElement dict)
    {
        var table = new Hashtable();
        string key = null;
        foreach (XmlNode child in dict.ChildNodes)
        {
            if (!(child is XmlElement element))
            {
                continue;
            }
            if (element.Name == "key")
            {
                key = element.InnerText;
            }
            else if (key != null)
            {
                table[key] = ReadValue(element);
                key = null;
            }
            else
            {
                throw new FormatException("plist dict value without a key");
            }
        }
        return table;
    }

    private static object ReadValue(XmlElement element)
    {
        switch (element.Name)
        {
            case "dict":
                return ReadDict(element);
            case "array":
                var list = new ArrayList();
                foreach (XmlNode child in element.ChildNodes)
                {
                    if (child is XmlElement item)
                    {
                        list.Add(ReadValue(item));
                    }
                }
                return list;
            case "string":
                return element.InnerText;
            case "integer":
                long number = long.Parse(element.InnerText.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
                if (number >= int.MinValue && number <= int.MaxValue)
                {
                    return (int)number;
                }
                return number;
            case "real":
                return float.Parse(element.InnerText.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            case "true":
                return true;
            case "false":
                return false;
            case "date":
                return DateTime.Parse(element.InnerText.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            case "data":
                return Convert.FromBase64String(element.InnerText.Trim());
            default:
                throw new FormatException("unknown plist element " + element.Name);
        }
    }
}
