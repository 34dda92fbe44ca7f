/// <summary>
///   Strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal sealed class ResourceStrings {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LogonReporter.Properties.Resources", typeof(ResourceStrings).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    
    /// <summary>
    ///   Gets the culture used for resource lookups.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture for all resource lookups.
    /// </summary>
    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }
    
    internal static string GetMessage01() {
        return GetResourceManager().GetString("Message01", resourceCulture);
    }
    
    internal static string GetDefaultFilePath() {
        return GetResourceManager().GetString("LogonReporter_Locked_out_Accounts", resourceCulture);
    }
    
    internal static string GetFilterTemplate() {
        return GetResourceManager().GetString("LogonReporter_New_Accounts", resourceCulture);
    }
    
    internal static global::System.Drawing.Icon GetIcon() {
        object obj = GetResourceManager().GetObject("Icon", resourceCulture);
        return ((global::System.Drawing.Icon)(obj));
    }
    
    internal static string GetMessage02() {
        return GetResourceManager().GetString("Message02", resourceCulture);
    }
    
    internal static string GetMessage03() {
        return GetResourceManager().GetString("Message03", resourceCulture);
    }
    
    internal static string GetMessage04() {
        return GetResourceManager().GetString("Message04", resourceCulture);
    }
    
    internal static string GetMessage05() {
        return GetResourceManager().GetString("Message05", resourceCulture);
    }
    
    internal static string GetMessage06() {
        return GetResourceManager().GetString("Message06", resourceCulture);
    }
    
    internal static string GetMessage07() {
        return GetResourceManager().GetString("Message07", resourceCulture);
    }
    
    internal static string GetReportsInfoTitle() {
        return GetResourceManager().GetString("MarktingReportsText", resourceCulture);
    }
    
    internal static string GetMessage08() {
        return GetResourceManager().GetString("Message08", resourceCulture);
    }
    
    internal static string GetMessage09() {
        return GetResourceManager().GetString("Message09", resourceCulture);
    }
    
    internal static string GetMessage10() {
        return GetResourceManager().GetString("Message10", resourceCulture);
    }
    
    internal static string GetMessage11() {
        return GetResourceManager().GetString("Message11", resourceCulture);
    }
    
    internal static string GetMessage12() {
        return GetResourceManager().GetString("Message12", resourceCulture);
    }
    
    internal static string GetMessage13() {
        return GetResourceManager().GetString("Message13", resourceCulture);
    }
    
    internal static string GetMessage14() {
        return GetResourceManager().GetString("Message14", resourceCulture);
    }
    
    internal static string GetMessage15() {
        return GetResourceManager().GetString("Message15", resourceCulture);
    }
    
    internal static string GetMessage16() {
        return GetResourceManager().GetString("Message16", resourceCulture);
    }
    
    internal static string GetMessage17() {
        return GetResourceManager().GetString("Message17", resourceCulture);
    }
    
    internal static string GetMessage18() {
        return GetResourceManager().GetString("Message18", resourceCulture);
    }
    
    internal static string GetMessage19() {
        return GetResourceManager().GetString("Message19", resourceCulture);
    }
    
    internal static string GetMessage20() {
        return GetResourceManager().GetString("Message20", resourceCulture);
    }
    
    internal static string GetMessage21() {
        return GetResourceManager().GetString("Message21", resourceCulture);
    }
    
    internal static string GetMessage22() {
        return GetResourceManager().GetString("Message22", resourceCulture);
    }
    
    internal static string GetMessage23() {
        return GetResourceManager().GetString("Message23", resourceCulture);
    }
    
    internal static string GetDaysLeftFormat() {
        return GetResourceManager().GetString("EmailTrialInfo", resourceCulture);
    }
    
    internal static string GetMessage24() {
        return GetResourceManager().GetString("Message24", resourceCulture);
    }
    
    internal static string GetMessage25() {
        return GetResourceManager().GetString("Message25", resourceCulture);
    }
    
    internal static string GetMessage26() {
        return GetResourceManager().GetString("Message26", resourceCulture);
    }
    
    internal static string GetMessage27() {
        return GetResourceManager().GetString("Message27", resourceCulture);
    }
    
    internal static string GetMessage28() {
        return GetResourceManager().GetString("Message28", resourceCulture);
    }
    
    internal static string GetMessage29() {
        return GetResourceManager().GetString("Message29", resourceCulture);
    }
    
    internal static string GetMessage30() {
        return GetResourceManager().GetString("Message30", resourceCulture);
    }
    
    internal static string GetMessage31() {
        return GetResourceManager().GetString("Message31", resourceCulture);
    }
    
    internal static string GetMessage32() {
        return GetResourceManager().GetString("Message32", resourceCulture);
    }
    
    internal static string GetMessage33() {
        return GetResourceManager().GetString("Message33", resourceCulture);
    }
    
    internal static string GetServerFormat() {
        return GetResourceManager().GetString("CompletedOn", resourceCulture);
    }
    
    internal static string GetMessage34() {
        return GetResourceManager().GetString("Message34", resourceCulture);
    }
    
    internal static string GetMessage35() {
        return GetResourceManager().GetString("Message35", resourceCulture);
    }
    
    internal static string GetMessage36() {
        return GetResourceManager().GetString("Message36", resourceCulture);
    }
    
    internal static string GetMessage37() {
        return GetResourceManager().GetString("Message37", resourceCulture);
    }
    
    internal static string GetMessage38() {
        return GetResourceManager().GetString("Message38", resourceCulture);
    }
    
    internal static string GetMessage39() {
        return GetResourceManager().GetString("Message39", resourceCulture);
    }
    
    internal static string GetMessage40() {
        return GetResourceManager().GetString("Message40", resourceCulture);
    }
    
    internal static string GetMessage41() {
        return GetResourceManager().GetString("Message41", resourceCulture);
    }
    
    internal static string GetMessage42() {
        return GetResourceManager().GetString("Message42", resourceCulture);
    }
    
    internal static string GetMessage43() {
        return GetResourceManager().GetString("Message43", resourceCulture);
    }
    
    internal static string GetMessage44() {
        return GetResourceManager().GetString("Message44", resourceCulture);
    }
    
    internal static string GetMessage45() {
        return GetResourceManager().GetString("Message45", resourceCulture);
    }
    
    internal static string GetMessage46() {
        return GetResourceManager().GetString("Message46", resourceCulture);
    }
    
    internal static string GetMessage47() {
        return GetResourceManager().GetString("Message47", resourceCulture);
    }
    
    internal static string GetHtmlEmailEnd() {
        return GetResourceManager().GetString("HtmlEmailEnd", resourceCulture);
    }
    
    internal static string GetSubjectFormat() {
        return GetResourceManager().GetString("HtmlEmailBegin", resourceCulture);
    }
    
    internal static string GetHtmlEmailBodyEnd() {
        return GetResourceManager().GetString("HtmlEmailBody_End", resourceCulture);
    }
    
    internal static string GetHtmlEmailBodyBegin() {
        return GetResourceManager().GetString("HtmlEmailBody_Begin", resourceCulture);
    }
    
    internal static string GetMessage51() {
        return GetResourceManager().GetString("Message51", resourceCulture);
    }
    
    internal static string GetMessage52() {
        return GetResourceManager().GetString("Message52", resourceCulture);
    }
    
    internal static string GetMessage53() {
        return GetResourceManager().GetString("Message53", resourceCulture);
    }
    
    internal static string GetMessage54() {
        return GetResourceManager().GetString("Message54", resourceCulture);
    }
    
    internal static string GetMessage55() {
        return GetResourceManager().GetString("Message55", resourceCulture);
    }
    
    internal static string GetMessage56() {
        return GetResourceManager().GetString("Message56", resourceCulture);
    }
    
    internal static string GetMessage57() {
        return GetResourceManager().GetString("Message57", resourceCulture);
    }
    
    internal static string GetMessage58() {
        return GetResourceManager().GetString("Message58", resourceCulture);
    }
    
    internal static string GetMessage59() {
        return GetResourceManager().GetString("Message59", resourceCulture);
    }
    
    internal static string GetMessage60() {
        return GetResourceManager().GetString("Message60", resourceCulture);
    }
    
    internal static string GetMessage61() {
        return GetResourceManager().GetString("Message61", resourceCulture);
    }
    
    internal static string GetMessage62() {
        return GetResourceManager().GetString("Message62", resourceCulture);
    }
    
    internal static string GetMessage63() {
        return GetResourceManager().GetString("Message63", resourceCulture);
    }
}
