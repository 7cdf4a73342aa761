/*
 * Reads four named files into serializable name-and-bytes messages and writes them back out under
 * the working directory, with Code passing its settings on to a FileStructure. The filenames must
 * be set before pack or copy, and pack must run before unpack has anything to write. Copy places
 * each file in a LocalObjects folder or a Lock folder chosen by the lock value, then deletes the
 * originals.
 */
using System;


using System.Runtime.Remoting;

namespace CodeMotion
{
    [Serializable]
    public class Code
    {

        /// <summary>
        /// Code hands all file work to this instance, so packed data is serialized along with Code.
        /// </summary>
        FileStructure files = new FileStructure();

        int lockValue;
        string HostDir;
        
      
     public void pack()
     {
         
         files.pack();

         


     }

     public void unpack()
     {
         files.unpack();
     }

     public void setfilenames(string[] filenames)
     {
            files.setFileNames(filenames);
     }
     
     public int getLockValue()
     {
         return lockValue;
     }

     /// <summary>
     /// The value is also pushed to the file structure, where copy uses it to choose the
     /// destination folder.
     /// </summary>
     public void setLockValue( int lv)
     {
         lockValue = lv;
         files.setLockValue(lv);
     }

     public string getHostDir()
     {
         return HostDir;
     }

     public void setHostDir(string hd)
     {
         HostDir = hd;
         files.setHostDir(hd);
     }

     public void Copy()
     {
         files.copy();
     }

     public void setFilenames( string[] names)
     {
         files.setFileNames(names);
     }

    }


    [Serializable]
    public class FileMessage
    {
        public String FileName;
        public byte[] FileData;

    }


    [Serializable]
    public class FileStructure
    {

        /// <summary>
        /// The array has four slots, and pack, unpack and copy each loop over indexes 0 to 3, so
        /// filenames needs at least four entries.
        /// </summary>
        FileMessage[] filemessages = new FileMessage[4];

  

        string[] filenames;

        string HOST_DIR;

        int LockValue;


        public void setLockValue(int lv)
        {
            LockValue = lv;
        }

        public void setHostDir(String hd)
        {
            HOST_DIR = hd;
        }

        public void setFileNames(String[] filename)
        {
            filenames = filename;


        }
      public void pack()
       {
         
      
 
            try{

             

             for (int z = 0; z < 4; z++)
             {
     

          int Totnumread = 0;

          string fname = filenames[z];

          // A missing file ends pack at once, so its slot and the later slots stay as they were,
          // null if they were never packed.
          if(!System.IO.File.Exists(fname))
          {
              System.Console.WriteLine("{0} does not exist!",fname);
              return;
          }

          System.IO.FileStream f1 = new System.IO.FileStream(fname, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);

          System.IO.BinaryReader r1 = new System.IO.BinaryReader(f1);
          int startIndex = (int)r1.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
          // The buffer is 500 bytes longer than the file, so a full 500-byte read at any offset up
          // to the file length fits.
          byte[] packedEx = new byte[r1.BaseStream.Length + 500];

          System.Console.WriteLine(r1.BaseStream.Length);

          int n = 500;
          int numread  = r1.Read(packedEx, startIndex, n);
        

          // Each read lands at the current stream position. For a 1200-byte file, reads start at
          // offsets 0, 500 and 1000, return 500, 500 and 200, and then return 0, giving Totnumread
          // 1200.
          while (numread != 0 && numread != -1)
          {
              startIndex = (int)f1.Position;
              Totnumread += numread;
              System.Console.WriteLine(Totnumread);
              numread = r1.Read(packedEx, startIndex, n);
           

          }


          byte[] packed = new byte[Totnumread];

          Array.Copy(packedEx, 0, packed, 0, Totnumread);

          r1.Close();
          f1.Close();
          filemessages[z] = new FileMessage();
          filemessages[z].FileName = fname;
          filemessages[z].FileData = packed;

             }

           
    
        }catch (Exception e)
        {
          // Exceptions are only printed, and slots filled before the failure keep their data.
          System.Console.WriteLine(e);
        }



       }

       public void unpack()
       {

   
           
           for (int z = 0; z < 4; z++)
           {
              


              FileMessage fm = filemessages[z];
              if (fm == null)
                 continue;   // not packed: pack stopped at a file that does not exist

              // A trailing separator is added so the StartsWith test rejects a sibling folder that
              // shares the prefix, such as C:\work2 against C:\work\.
              string baseDir = System.IO.Path.GetFullPath(System.IO.Directory.GetCurrentDirectory());
              if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
              {
                 baseDir += System.IO.Path.DirectorySeparatorChar;
              }
              string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, fm.FileName));
              if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
              {
                 System.Console.WriteLine("{0} is outside the working directory!", fm.FileName);
                 continue;
              }

              // Existing files are never overwritten, and the packed bytes for them are dropped.
              if(!System.IO.File.Exists(target))
              {
                 System.IO.FileStream f1 = new System.IO.FileStream(target, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);

                 System.IO.BinaryWriter w1 = new System.IO.BinaryWriter(f1);
                 w1.Write(fm.FileData);
                 w1.Close();
                 f1.Close();
              }
           }
       
       
       }

       public void copy()
       {

            for(int z = 0; z < 4; z++)
            {
                string path;
                // A value of -1 selects LocalObjects. Any other value selects a Lock folder with
                // that number, so 3 gives .\Lock3\name.
                if(LockValue == -1)
                {
                  path = ".\\LocalObjects\\" + filenames[z];
                }else
                {
                  path = ".\\Lock" + LockValue + "\\" + filenames[z];
                }


               if(!System.IO.File.Exists(path))
               {
                System.IO.File.Copy(filenames[z], path);
               }
            }

            // Deletion starts only after all four copies, and it also deletes files whose copy was
            // skipped because the target already existed.
            for(int z = 0; z < 4; z++)
            {
            

                System.IO.File.Delete(filenames[z]);
            
            
            }
        }

    }

    



}
