using Newtonsoft.Json;

namespace Soldenia.ReadWriteScript.Core;

public struct Jinx
{
    [JsonProperty("id")]
    public required string Id { get; set; }

    [JsonProperty("reason")]
    public required string Reason { get; set; }
}

public struct QualifiedJinx(Character parent, Character child, Jinx jinx)
{
    /// <summary>
    /// The conversion back to Jinx carries edits to ChildId and Reason; a Jinx has no parent, so
    /// ParentId is not carried over.
    /// </summary>
    private readonly Jinx ChildJinx => jinx;
    public readonly Character Parent => parent;
    public readonly Character Child => child;
    public string ParentId { readonly get => parentId; set => parentId = value; }
    public string ChildId { readonly get => childId; set => childId = value; }
    public string Reason { readonly get => reason; set => reason = value; }

    /// <summary>
    /// The IDs and reason are taken from the arguments once, at construction, and can then be set
    /// independently of Parent and Child.
    /// </summary>
    private string parentId = parent.Id, childId = child.Id, reason = jinx.Reason;

    public static implicit operator Jinx(QualifiedJinx q) => q.ChildJinx with { Id = q.ChildId, Reason = q.Reason };
}
