/*
 * Holds a user's id, name and signing credentials. Each new instance gets a fresh random GUID
 * string as its Id, while the other three fields start empty.
 */
using System;

namespace iNotePC_v3.data
{
    public class UserInfoClass
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string SignPassword { get; set; }

        public string SignFid { get; set; }

        public UserInfoClass()
        {
            this.Id = System.Guid.NewGuid().ToString();
            this.Name = string.Empty;
            this.SignPassword = string.Empty;
            this.SignFid = string.Empty;
        }
    }
}
