/*
 * Keeps static state for the whole process: the current messages language, a list of server
 * messages and a list of bad words. Each is read and replaced through a property with no checks,
 * and the lists stay null until something assigns them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Holder
{
    static string currentMessagesLanguage;
    static List<string> serverMessages;
    static List<string> badWords;


    public static string CurrentMessagesLanguage{
        get{
            return currentMessagesLanguage;
        }
        set{
            currentMessagesLanguage = value;
            }
    }

    public static List<string> ServerMessages{
        get {return serverMessages;}
        set {serverMessages = value;}
    }
    public static List<string> BadWords {
        get {return badWords;}
        set {badWords = value;}
    }



}
