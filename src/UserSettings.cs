/*
 * Keeps a list of server entries in lastconfig.ini, one per line. SaveSettings calls
 * Getallsettings first and appends the trimmed entry only when no stored line already contains it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DBCodeGenerator
{
    public class UserSettings
    {
        public List<string> Getallsettings()
        {
            List<string> _serversList = new List<string>();
            FileStream fs=null;
            StreamReader sr = null;
            try
            {
                // OpenOrCreate makes an empty file on first use, so the first call returns an
                // empty list.
                fs = File.Open("lastconfig.ini", FileMode.OpenOrCreate);
                sr = new StreamReader(fs);
                while (!sr.EndOfStream)
                {
                    string item = sr.ReadLine();
                    if (item.Trim() != "")
                        _serversList.Add(item.Trim());
                }                
            }
            catch (Exception ex)
            {

            }
            finally
            {
                if (sr != null)
                    sr.Close();
                if (fs != null)
                    fs.Close();
            }
            // Errors are swallowed, so the lines read before a failure come back.
            return _serversList;
        }

        public void SaveSettings(string ipaddress)
        {
            List<string> _serversList = Getallsettings();
            FileStream fs = null;
            StreamWriter sw = null;
            string temp ="";
            try
            {
                if (_serversList!=null)
                temp = _serversList.Find(p => p.Contains(ipaddress));

                if (string.IsNullOrEmpty(temp))
                {
                    // Getallsettings has already closed its handle, so this append-mode open does
                    // not clash with it. A null ipaddress throws inside Find, which is caught, and
                    // nothing is written.
                    fs = File.Open("lastconfig.ini", FileMode.Append);
                    sw = new StreamWriter(fs);                    
                    sw.WriteLine(ipaddress.Trim());
                }                
            }
            catch (Exception ex)
            {

            }
            finally
            {
                if(sw!=null)
                sw.Close();
                if (fs != null)
                    fs.Close();
            }
        }

    }
}
