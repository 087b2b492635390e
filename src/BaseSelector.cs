/// <summary>
/// Wraps a filter token as a selector name, trimming spaces and newlines only; a blank token yields
/// null. SelectorIsName turns "path" into "isPath". The two flags test for the exact names "path"
/// and "thisCard".
/// </summary>
public class BaseSelector
{
    public BaseSelector () { }

    public string SelectorName { get; private set; }

    public static BaseSelector BaseSelectorWithString(string filterString)
    {
        string trimmed = filterString.Trim(new char[] {' ', '\n'});
        if (trimmed.Length == 0) return null;
        
        BaseSelector baseSelector = new BaseSelector();
        baseSelector.SelectorName = trimmed;
        return baseSelector;
    }

    public string SelectorIsName
    {
        get {
            var prefix = "is";
            var suffix = char.ToUpper(this.SelectorName[0]) + this.SelectorName.Substring(1);
            return prefix + suffix;
        }
    }

    public bool IsPath { get { return this.SelectorName.Equals("path"); }}

    public bool IsThisCard { get { return this.SelectorName.Equals("thisCard"); }}
}
