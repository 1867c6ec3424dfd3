/*
 * Defines the reply shapes for JSON responses, whose lowercase property names match the JSON keys
 * directly. Every reply carries result, and all but TimestampResponse carry errorCode. The list
 * replies wrap ProjectInfoClass or NoteInfoClass items. The classes have no access modifier, so
 * they are internal to this assembly.
 */
using System.Collections.Generic;

namespace iNotePC_v3.data.response
{
    // 공통 모델
    class BaseResponse
    {
        public string result { get; set; }
        public string errorCode { get; set; }
    }

    // 로그인 모델
    class LoginResponse
    {
        public string result { get; set; }
        public string errorCode { get; set; }
        public string userId { get; set; }
    }

    // 보관함 리스트 모델
    class ContentListResponse
    {
        public string result { get; set; }
        public string errorCode { get; set; }
        /// <summary>
        /// Stays null when the key is absent, since no initializer is given.
        /// </summary>
        public List<ProjectInfoClass> projectList { get; set; }
    }

    // 보관함 신고서 리스트 모델
    class NoteListResponse
    {
        public string result { get; set; }
        public string errorCode { get; set; }
        public string userId { get; set; }
        public List<NoteInfoClass> noteList { get; set; }
    }

    // 시점 리스트 모델
    class TimestampResponse
    {
        public string result { get; set; }
        public string tsUse { get; set; }
    }
}
