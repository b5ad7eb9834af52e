using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using Candlelight.UI;

public class LangText : View, ILangText {
    public static string ToCompKey( string obj, string key ) {
        return string.Format( "{{{0}.{1}}}", obj, key );
    }

    public static void FromCompKey( string comp, out string obj, out string key ) {
        var temp = comp.Trim( new char[] { '{', '}' } );
        var split = temp.Split( new char[] { '.' } );
        obj = split[ 0 ];
        key = split[ 1 ];
    }

    private IPlayerCtrlMgr _ctrlMgr;
    private ILangMgr _langMgr;
    private Text _txt;

    [SerializeField]
    private string _obj = string.Empty;
    [SerializeField]
    private string _key = string.Empty;
    [SerializeField]
    private string[] _fields;
    private ReadOnlyCollection<string> _fro;
    [SerializeField]
    private string _format = string.Empty;

    private string[] _processedFields;
    private int[] _controlFields;

    //  Set flags whether or not the set method has been run
    //  This allows the set method and the init start to communicate; whichever gets there first (start method or set method), goes ahead and takes care of it
    //  It solves a conflict over access to the obj and key variables.
    private bool _set;

    [Inject]
    public ISetting<List<Font>> _uppercaseFonts { get; set; }

    [Inject( PlayerID.ONE )]
    public IPlayerCtrlMgr ctrlMgr {
        set {
            value.onChangeBindings.AddListener( OnChangeBindings );
            _ctrlMgr = value;
        }
    }

    [Inject]
    public ILangMgr langMgr {
        set {
            value.onChangeLanguage.AddListener( OnChangeLanguage );
            _langMgr = value;
        }
    }

    protected Text txt {
        get {
            if ( _txt == null ) {
                _txt = GetComponent<Text>();
            }
            return ( _txt );
        }
    }

    public string obj { get { return ( _obj ); } }
    public string key { get { return ( _key ); } }
    public ReadOnlyCollection<string> fields { get { return ( _fro ); } }
    public string format { get { return ( _format ); } }

    private string[] processedFields {
        get {
            if ( _processedFields == null && _fields != null ) {
                if ( hasControlBindings ) {
                    _processedFields = _ctrlMgr.GetTextStrings( _fields, controlFields );
                }
                else {
                    _processedFields = new string[ _fields.Length ];
                    Array.Copy( _fields, _processedFields, _fields.Length );
                }
            }
            return ( _processedFields );
        }
        set {
            _processedFields = value;
        }
    }

    private int[] controlFields {
        get {
            if ( _controlFields == null && _ctrlMgr != null && _fields != null && _fields.Length > 0 ) {
                _controlFields = _ctrlMgr.GetTextControlFields( _fields );
            }
            return ( _controlFields );
        }
        set {
            _controlFields = value;
        }
    }

    public bool hasControlBindings { get { return ( controlFields != null && controlFields.Length > 0 ); } }

    protected override void Start() {
        base.Start();

        //  This is just for static lang texts
        if ( !_set && _obj != string.Empty && _key != string.Empty ) {
            Set( _obj, _key, _fields );
        }
    }

    //  Set could be run prior to the injected langManager getting a chance to affect this class, so we need a flag to hold off on changing the values until we're ready
    public void Set( string obj, string key, string[] fields = null, string format = "" ) {
        _obj = obj;
        _key = key;

        _fields = _processedFields = fields;

        if ( _fields != null && _fields.Length > 0 ) {
            List<string> foo = new List<string>();
            foreach( var f in _fields ) {
                foo.Add( f );
            }
            _fro = foo.AsReadOnly();
        }

        //  We allow setting the format without adding new fields, say if we are updating the format between a percentage and a normal number, or whatever it may be
        if ( format != null && format != string.Empty ) {
            _format = format;
        }

        //  If we have our managers, set the first values on
        if ( _ctrlMgr != null && _langMgr != null ) {
            controlFields = _ctrlMgr.GetTextControlFields( _fields );
            OnChangeBindings( _ctrlMgr );
            OnChangeLanguage( _langMgr );
            _set = true; //  We're set turn off start auto init
        }
    }

    public void Set( LangKeyData dat, string fmt = null ) {
        Set( dat.obj, dat.key, dat.fields, fmt );
    }

    public void Clear() {
        _obj = _key = string.Empty;
        _fields = null;
        _controlFields = null;

        _fro = null;

        txt.text = string.Empty;
    }

    private void OnChangeLanguage( ILangMgr lm ) {
        if ( _obj != string.Empty && _key != string.Empty ) {
            bool isUppercaseFont = false;
            var t = txt as HyperText;
            if ( t != null ) {
                isUppercaseFont = _uppercaseFonts.val.Contains( t.FontToUse );
            }
            else {
                isUppercaseFont = _uppercaseFonts.val.Contains( txt.font );
            }

            var tempString = lm.GetString( _obj, _key, processedFields );

            if ( _format == string.Empty ) {
                if ( isUppercaseFont ) {
                    tempString = tempString.ToUpper();
                    txt.text = _tagMatch.Replace( tempString, delegate( Match m ) {
                        return m.ToString().ToLower();
                    } );
                }
                else {
                    txt.text = tempString;
                }
            }
            else {
                if ( isUppercaseFont ) {
                    tempString = string.Format( _format, tempString ).ToUpper();
                    txt.text = _tagMatch.Replace( tempString, delegate( Match m ) {
                        return m.ToString().ToLower();
                    } );
                }
                else {
                    txt.text = string.Format( _format, tempString );
                }
            }
        }
    }

    private void OnChangeBindings( IPlayerCtrlMgr cm ) {
        if ( hasControlBindings ) {
            processedFields = cm.GetTextStrings( _fields, controlFields );

            OnChangeLanguage( _langMgr );
        }
    }

    protected override void PreDestroy() {
        base.PreDestroy();
        if ( _langMgr != null ) {
            _langMgr.onChangeLanguage.RemoveListener( OnChangeLanguage );
        }
        if ( _ctrlMgr != null ) {
            _ctrlMgr.onChangeBindings.RemoveListener( OnChangeBindings );
        }
    }

    private static Regex _tagMatch = new Regex( "(<quad class=\"[a-zA-Z0-9-_]+\">)", RegexOptions.Compiled | RegexOptions.IgnoreCase );
}
