using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    #pragma warning disable 105, 114, 472, 612, 1573, 1591, 1744, 1998, 8073, 3016, 8603
    #pragma warning disable 8601 // Converting null literal or possible null value to non-nullable type
    #pragma warning disable 8613 // Nullability of reference types in type doesn't match implicitly implemented member
    #pragma warning disable 8614 // Nullability of reference types in type of parameter doesn't match implicitly implemented member
    #pragma warning disable 8625 // Cannot convert null literal to non-nullable reference type.

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ZipSharedOutItemsModel 
    {
        [Newtonsoft.Json.JsonProperty("zipName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ZipName { get; set; }
    
        [Newtonsoft.Json.JsonProperty("items", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IEnumerable<SharedOutZipItemInfoModel> Items { get; set; } = new System.Collections.ObjectModel.Collection<SharedOutZipItemInfoModel>();
    
    }
    
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ZipUploadRequestsFoldersModel 
    {
        [Newtonsoft.Json.JsonProperty("zipName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ZipName { get; set; }
    
        [Newtonsoft.Json.JsonProperty("uploadRequestIds", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IEnumerable<int> UploadRequestIds { get; set; } = new System.Collections.ObjectModel.Collection<int>();
    
    }
    
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum BaseMonitorActionModelTrackType 
    {
        [System.Runtime.Serialization.EnumMember(Value = @"AnyChange")]
        AnyChange = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"SomeoneElseChange")]
        SomeoneElseChange = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"AnyChangeMyFile")]
        AnyChangeMyFile = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"SomeoneElseChangeMyFile")]
        SomeoneElseChangeMyFile = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"SomeoneElseChangeMyModFile")]
        SomeoneElseChangeMyModFile = 4,
    
    }
    
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum Field 
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Date")]
        Date = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Name")]
        Name = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Drive")]
        Drive = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Location")]
        Location = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Action")]
        Action = 4,
    
        [System.Runtime.Serialization.EnumMember(Value = @"User")]
        User = 5,
    
    }
    
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum GetOTPConfigResultType 
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Disabled")]
        Disabled = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"SMS")]
        SMS = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"WhatsApp")]
        WhatsApp = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Email")]
        Email = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Custom")]
        Custom = 4,
    
    }
    
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum MonitorItemModelTrackType 
    {
        [System.Runtime.Serialization.EnumMember(Value = @"AnyChange")]
        AnyChange = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"SomeoneElseChange")]
        SomeoneElseChange = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"AnyChangeMyFile")]
        AnyChangeMyFile = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"SomeoneElseChangeMyFile")]
        SomeoneElseChangeMyFile = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"SomeoneElseChangeMyModFile")]
        SomeoneElseChangeMyModFile = 4,
    
    }
    
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum Permissions 
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Read")]
        Read = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Write")]
        Write = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Delete")]
        Delete = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Owner")]
        Owner = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Download")]
        Download = 4,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Edit")]
        Edit = 5,
    
    }

}

#pragma warning restore  105, 114, 472, 612, 1573, 1591, 1744, 1998, 8073, 3016, 8601, 8603, 8613, 8614, 8625
#pragma warning restore  8601 // Converting null literal or possible null value to non-nullable type
#pragma warning restore  8613 // Nullability of reference types in type doesn't match implicitly implemented member
#pragma warning restore  8614 // Nullability of reference types in type of parameter doesn't match implicitly implemented member
#pragma warning restore  8625 // Cannot convert null literal to non-nullable reference type.
