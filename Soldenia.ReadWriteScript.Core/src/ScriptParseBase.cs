using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Soldenia.ReadWriteScript.Core.Mutable;

namespace Soldenia.ReadWriteScript.Core;

/// <summary>
/// A base for creating class that can parse a json array string into a <see cref="BotcScript"/> or <see cref="MutableBotcScript"/>
/// </summary>
public abstract partial class ScriptParseBase
{
    /// <summary>
    /// Get a Dictionary of key-value pairs for official Botc characters released on `https://botc-releases.azureedge.net/`
    /// </summary>
    /// <returns></returns>
    public abstract Dictionary<string, Character> GetOfficialCharacters { get; }

    /// <summary>
    /// Serialize the script into a string.
    /// </summary>
    /// <param name="script">The script to serialize</param>
    /// <param name="formatting">The formatting rules to use when serializing</param>
    /// <param name="settings">The settings to use when serializing</param>
    /// <param name="isExtended">Whether the character functions should be serialized</param>
    /// <returns></returns>
    public string SerializeScript(BotcScript script, Formatting? formatting = null, JsonSerializerSettings? settings = null, bool isExtended = false)
    {
        if (!isExtended)
        {
            // Standard form drops character fields such as AmyInfo and IsPublicAction through the
            // character's ShouldSerialize overrides.
            return SerializeScript<StandardCharacter>(script, formatting, settings);
        }
        else
        {
            return SerializeScript<ExtendedCharacter>(script, formatting, settings);
        }
    }

    private string SerializeScript<T>(BotcScript script, Formatting? formatting = null,
        JsonSerializerSettings? settings = null)
        where T : Character, ISerializeableCharacter<T>
    {
        // The meta entry always goes first, ahead of every character, matching the array layout
        // the parser reads back.
        List<object> serialized = new()
        {
            script.Meta
        };
        serialized.AddRange(script.Characters.Select(SerializeCharacter<T>));

        Formatting format = formatting ?? Formatting.None;

        // Settings given by the caller replace these defaults entirely, so nulls and default
        // values are written unless the caller also ignores them.
        JsonSerializerSettings jsonSettings = settings ?? new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
        };

        return JsonConvert.SerializeObject(serialized, format, jsonSettings);
    }

    /// <summary>
    /// Turns a character into its serializable form <typeparamref name="T"/>, which decides the fields that are written
    /// </summary>
    private static T SerializeCharacter<T>(Character character)
        where T : Character, ISerializeableCharacter<T>
    {
        return T.FromCharacterBase(character);
    }

    /// <summary>
    /// Try to convert a json array string into a <see cref="BotcScript"/>
    /// </summary>
    /// <param name="json">The json string to deserialize</param>
    /// <param name="ignoreOfficial">Whether or not to ignore the officially released characters. If set to `true` this will allow custom characters to share the id's of official characters.</param>
    /// <exception cref="FormatException">Thrown when the json string is not in the proper format of an array of string or <see cref="Character"/> and a singular key-value pair of "_meta": <see cref="Meta"/></exception>
    /// <returns></returns>
    public BotcScript DeserializeScript(string json, bool ignoreOfficial = false)
    {
        (Meta meta, ReadOnlyCollection<Character> characters, ReadOnlyCollection<string> errors) = DeserializeScriptComponents(json, ignoreOfficial);
        return new BotcScript(meta, characters, errors);
    }

    /// <summary>
    /// Try to convert a json array string into a <see cref="MutableBotcScript"/>
    /// </summary>
    /// <param name="json">The json string to deserialize</param>
    /// <param name="ignoreOfficial">Whether or not to ignore the officially released characters. If set to `true` this will allow custom characters to share the id's of official characters.</param>
    /// <exception cref="FormatException">Thrown when the json string is not in the proper format of an array of string or <see cref="Character"/> and a singular key-value pair of "_meta": <see cref="Meta"/></exception>
    /// <returns></returns>
    public MutableBotcScript DeserializeMutableBotcScript(string json, bool ignoreOfficial = false)
    {
        (Meta meta, ReadOnlyCollection<Character> characters, ReadOnlyCollection<string> errors) = DeserializeScriptComponents(json, ignoreOfficial);
        return new MutableBotcScript(meta, characters, GetOfficialCharacters, errors);
    }

    private (Meta meta, ReadOnlyCollection<Character> characters, ReadOnlyCollection<string> errors) DeserializeScriptComponents(string json, bool ignoreOfficial = false)
    {
        // Stays null until a "_meta" object is seen; if several appear, the last one wins.
        Meta? meta = null;
        List<Character> charactersList = [];
        List<string> errorsList = [];
        (JToken[]? jsonArray, string? converterError) = GetTokens(json);
        if (converterError is not null)
        {
            errorsList.Add(converterError);
        }

        // With no array at all the result is a placeholder meta with no characters, and the errors
        // explain why.
        if (jsonArray is null)
        {
            return (Meta.Default, ReadOnlyCollection<Character>.Empty, errorsList.AsReadOnly());
        }

        foreach (JToken jToken in jsonArray)
        {
            switch (jToken)
            {
                // Bare values are official character ids; a non-string value ends up as a lookup
                // failure or a null-id error.
                case JValue jValue:
                    GetCharacterFromString(jValue, charactersList, errorsList);
                    continue;
                // Tokens that are neither values nor objects, such as nested arrays, fall through
                // with no error and are skipped.
                case JObject jsonObjectDictionary:
                    {
                        // An id that is an object or an array counts as no id.
                        string? id = (jsonObjectDictionary["id"] as JValue)?.Value<string>();
                        if (id is null)
                        {
                            errorsList.Add($"Object {JsonConvert.SerializeObject(jsonObjectDictionary)} did not have required property id");
                            continue;
                        }
                        switch (id)
                        {
                            case "_meta":
                                {
                                    // Deserializing runs the static Id setter, so a "_meta" object
                                    // is rejected if its id would be anything else.
                                    meta = jsonObjectDictionary.ToObject<Meta>();
                                    continue;
                                }
                            default:
                                {
                                    GetCharacterFromJObject(id, ignoreOfficial,charactersList, jsonObjectDictionary, errorsList);
                                    continue;
                                }
                        }
                    }
            }
        }
        // A script with no meta entry still gets a named meta so callers never receive null.
        if (meta is null)
        {
            meta = new Meta
            {
                Name = "Script Name"
            };
        }
        return (meta, charactersList.AsReadOnly(), errorsList.AsReadOnly());
    }

    private static (JToken[]? tokens, string? error) GetTokens(string json)
    {
        try
        {
            json = json.Trim();
            // Checking the first character gives a clear error for objects, but an empty or
            // all-whitespace input throws here and is caught by the general handler below.
            if (json[0] != '[')
            {
                return (null, "Invalid Json: Script json file must be of type `array`");
            }
            JToken[]? jsonArray = JsonConvert.DeserializeObject<JToken[]?>(json, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
            });
            // The literal "null" would begin with 'n', so this guards a null result that got past
            // the bracket check.
            if (jsonArray is null)
            {
                return (null, "Invalid Json: Script json must represents a not null value");
            }
            return (jsonArray, null);
        }
        catch (JsonReaderException e)
        {
            // Reader and serialization errors are stored as their full serialized details, while
            // other exceptions keep only the message.
            return (null, JsonConvert.SerializeObject(e));
        }
        catch (JsonSerializationException e)
        {
            return (null, JsonConvert.SerializeObject(e));
        }
        catch (Exception e)
        {
            return (null, e.Message);
        }
    }

    /// <summary>
    /// Whether the character with <paramref name="id"/> is an official character
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsOfficial(string id)
    {
        return GetOfficialCharacters.ContainsKey(id);
    }


    private void GetCharacterFromJObject(string id, bool ignoreOfficial, List<Character> charactersList, JObject jsonObjectDictionary, List<string> errorsList)
    {
        // An official id wins over the custom definition unless ignoreOfficial is set, so the
        // custom fields are dropped silently.
        Character? official = GetOfficialCharacter(id);
        if (official is not null && !ignoreOfficial)
        {
            charactersList.Add(official);
            return;
        }
        // The image key is always normalised to an array before converting, so Character only ever
        // sees an array or no key at all.
        if (!jsonObjectDictionary.ContainsKey("image"))
        {
            jsonObjectDictionary.Add("image", JToken.FromObject(Array.Empty<string>()));
        }
        JToken? image = jsonObjectDictionary["image"];
        switch (image?.Type)
        {
            case null:
            case JTokenType.None:
            case JTokenType.Null:
                {
                    // if the image token is `null`, then make it an empty array
                    image?.Parent?.Remove();
                    // A null image is replaced by an empty array, never left as null.
                    jsonObjectDictionary.Add("image", JToken.FromObject(Array.Empty<string>()));
                    break;
                }
            case JTokenType.Array:
                {
                    break;
                }
            case JTokenType.String:
                {
                    string? imageString = image.ToObject<string>();
                    if (imageString is null)
                    {
                        // idk if this would ever happen
                        errorsList.Add("Clockmaker 0 Exception: Failed to convert a token of `JTokenType.String` into a string and I have no clue why");
                    }
                    // A single image string is wrapped into a one-item array, or an empty one if
                    // it could not be read.
                    string[] images = imageString is null ? [] : new[] { imageString };
                    // Make sure to get rid of the token "image": "string"
                    image.Parent?.Remove();
                    // And then replace it with "image": ["string"]
                    jsonObjectDictionary.Add("image", JToken.FromObject(images));
                    break;
                }
            default:
                {
                    // Remove the image token and just don't put one in
                    errorsList.Add($"Invalid Data: {jsonObjectDictionary["id"]} has an invalid entry for image and was not loaded");
                    image?.Parent?.Remove();
                    break;
                }
        }
        // This conversion mutates nothing further, but earlier steps have already changed the
        // caller's JObject in place.
        Character? character = jsonObjectDictionary.ToObject<Character>();
        if (character is not null)
        {
            charactersList.Add(character);
            return;
        }
        errorsList.Add($"Invalid Format: Json entry {JsonConvert.SerializeObject(jsonObjectDictionary)} is not of type Character");
    }

    private Character? GetOfficialCharacter(string id)
    {
        GetOfficialCharacters.TryGetValue(id, out Character? value);
        return value;
    }

    private void GetCharacterFromString(JValue jValue, List<Character> characters, List<string> errors)
    {
        // A number or boolean here is converted to its text, so only a JSON null yields a null id.
        string? id = jValue.Value<string>();
        if (id is null)
        {
            errors.Add("Missing Value: `id` cannot be null");
            return;
        }
        Character? official = GetOfficialCharacter(id);
        // Bare ids can only name official characters, since there is nothing else to build a
        // character from.
        if (official is null)
        {
            errors.Add($"Character Not Found: {id} does not match any officially released character");
            return;
        }
        characters.Add(official);
    }
}
