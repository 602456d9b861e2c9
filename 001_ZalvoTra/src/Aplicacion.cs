/*
 * sqlite-net row type keyed by the Version string, with a Subversion string beside it.
 */
using System;
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{     
    public class Aplicacion
	{

        public Aplicacion()
        {
        }
		
        [PrimaryKey]
        public string Version { get; set; }
        public string Subversion { get; set; }
	}      
}
