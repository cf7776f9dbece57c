// Stand-in for Google Sheets for Unity (CloudConnectorCore, with this project's parameter names): a table store in a local folder
// (env PIECEPUZZLE_SHEETS, default <persistentDataPath>/Sheets), one JSON file per table holding an array of rows of string values;
// every query answers on the next frame through processedResponseCallback(query, table names, JSON arrays of rows).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class CloudConnectorCore
{
    public enum QueryType
    {
        createObject,
        updateObjects,
        getObjects,
        getTable,
        getAllTables
    }

    public static CallBackEventProcessed processedResponseCallback = new CallBackEventProcessed();

    private static string Folder
    {
        get
        {
            // Read on each access; an empty value counts as unset.
            var folder = Environment.GetEnvironmentVariable("PIECEPUZZLE_SHEETS");
            return string.IsNullOrEmpty(folder) ? Path.Combine(Application.persistentDataPath, "Sheets") : folder;
        }
    }

    public static void CreateObject(string jsonObject, string tableName, bool isDebug)
    {
        // Cells are kept as strings: numbers, booleans and nested values become their compact JSON
        // text, so 3 is stored as "3".
        var row = JObject.Parse(jsonObject).Properties().ToDictionary(p => p.Name,
            p => p.Value.Type == JTokenType.String || p.Value.Type == JTokenType.Null ? (string)p.Value : p.Value.ToString(Formatting.None));
        var rows = ReadTable(tableName);
        rows.Add(row);
        WriteTable(tableName, rows);
        Answer(QueryType.createObject, tableName, new List<Dictionary<string, string>> { row });
    }

    public static void UpdateObjects(string tableName, string fieldName, string fieldValue, string columnName, string fieldValueResult, bool isDebug)
    {
        var rows = ReadTable(tableName);
        // Matching is exact and ordinal; rows without the field never match, and only matched rows
        // are answered.
        var matches = rows.Where(r => r.TryGetValue(fieldName, out var v) && v == fieldValue).ToList();
        foreach (var row in matches) row[columnName] = fieldValueResult;
        WriteTable(tableName, rows);
        Answer(QueryType.updateObjects, tableName, matches);
    }

    public static void GetObjectsByField(string tableName, string fieldName, string value, bool isDebug)
    {
        Answer(QueryType.getObjects, tableName, ReadTable(tableName).Where(r => r.TryGetValue(fieldName, out var v) && v == value).ToList());
    }

    public static void GetTable(string tableName, bool isDebug)
    {
        Answer(QueryType.getTable, tableName, ReadTable(tableName));
    }

    public static void GetAllTables(bool isDebug)
    {
        var names = Directory.Exists(Folder)
            ? Directory.GetFiles(Folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToList()
            : new List<string>();
        var jsons = names.Select(n => JsonConvert.SerializeObject(ReadTable(n))).ToList();
        PluginStandIns.NextFrame(() => processedResponseCallback.Invoke(QueryType.getAllTables, names, jsons));
    }

    private static void Answer(QueryType query, string tableName, List<Dictionary<string, string>> rows)
    {
        var json = JsonConvert.SerializeObject(rows);
        PluginStandIns.NextFrame(() => processedResponseCallback.Invoke(query, new List<string> { tableName }, new List<string> { json }));
    }

    private static List<Dictionary<string, string>> ReadTable(string tableName)
    {
        var path = Path.Combine(Folder, tableName + ".json");
        // A table without a file reads as empty, so an unknown table answers with no rows.
        return File.Exists(path)
            ? JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(File.ReadAllText(path))
            : new List<Dictionary<string, string>>();
    }

    private static void WriteTable(string tableName, List<Dictionary<string, string>> rows)
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, tableName + ".json"), JsonConvert.SerializeObject(rows, Formatting.Indented));
    }
}

// UnityEvent<QueryType, List<string>, List<string>> as GSFU declares it (the Unity stand-in has no three-argument UnityEvent)
public class CallBackEventProcessed
{
    private readonly List<Action<CloudConnectorCore.QueryType, List<string>, List<string>>> _listeners = new List<Action<CloudConnectorCore.QueryType, List<string>, List<string>>>();

    public void AddListener(Action<CloudConnectorCore.QueryType, List<string>, List<string>> call) => _listeners.Add(call);

    public void RemoveAllListeners() => _listeners.Clear();

    public void Invoke(CloudConnectorCore.QueryType query, List<string> objTypeNames, List<string> jsonData)
    {
        foreach (var call in _listeners.ToArray()) call(query, objTypeNames, jsonData);
    }
}
